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
