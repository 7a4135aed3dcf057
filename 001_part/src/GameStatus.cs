/// <summary>
/// Game phases from Start through Playing and ReturnToBase to GameOver.
/// </summary>
public enum GameStatus
{
    Start,
    Playing,
    ReturnToBase,
    GameOver
}
