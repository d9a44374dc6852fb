/// <summary>
/// Game whose play can be paused and resumed.
/// </summary>
public interface IGame
{
    void pauseGame();
    void resumeGame();
}
