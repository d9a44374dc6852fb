// Stand-in for the Swim social SDK's service interfaces (the SDK's managed part, vendored beside it
// here because Initialize takes the game-side SocialSDK). SocialSDK.AttachService<T> creates a service,
// calls Initialize and keeps it as its ConnectionService or LoginService by their marker interfaces.
namespace Swim.Social
{
    public interface ISwimService
    {
        void Initialize(SocialSDK SDK);
    }
}
