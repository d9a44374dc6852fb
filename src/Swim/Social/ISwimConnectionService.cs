// Stand-in for the Swim social SDK's ISwimConnectionService (the SDK's managed part, vendored beside SocialSDK).
namespace Swim.Social
{
    /// <summary>
    /// Marks the service that connects the SDK to the server; SocialSDK keeps it as its
    /// ConnectionService.
    /// </summary>
    public interface ISwimConnectionService
    {
    }
}
