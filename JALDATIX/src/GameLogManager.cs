/// <summary>
/// Singleton holding a game-state logging hook: GameStateLog takes Install (1) or Active (2), but
/// each switch branch and Init do nothing.
/// </summary>
public class GameLogManager : Singleton<GameLogManager>
{
    ~GameLogManager()
    {
    }

    public void Init()
    {

    }
    public void GameStateLog(GameState state)
    {
        switch (state)
        {
            case GameState.Install:
            case GameState.Active:
                break;
            default:
                break;
        }
    }

    #region
    public enum GameState
    {
        Install = 1,
        Active = 2
    }
    #endregion

}
