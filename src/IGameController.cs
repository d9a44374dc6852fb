/// <summary>
/// Exposes an IGame instance through getGame.
/// </summary>
public interface IGameController 
{
    IGame getGame();
}
