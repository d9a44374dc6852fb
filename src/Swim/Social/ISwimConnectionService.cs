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
