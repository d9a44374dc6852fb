// Stand-in for the Swim social SDK's ISwimLoginService (the SDK's managed part, vendored beside SocialSDK).
namespace Swim.Social
{
    /// <summary>
    /// Marks the service that links network accounts on check-in; SocialSDK keeps it as its
    /// LoginService.
    /// </summary>
    public interface ISwimLoginService
    {
    }
}
