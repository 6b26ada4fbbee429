/// <summary>
/// Round control shared by the menu and the maze: start, pause, resume, quit and end a round, and
/// ask whether one is running or paused.
/// </summary>
public interface IGameManager
{
    void Restart();
    void PauseGame();
    void ResumeGame();
    void QuitGame();
    void EndGame();
    void SetIsPlayingGame(bool state);
    bool IsPlayingGame();
    bool IsPaused();
}
