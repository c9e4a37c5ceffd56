/*
 * Declares an enum of five named states, from RoundStart through GameOver.
 */
namespace MireNex.Game
{
    public enum GameState
    {
        RoundStart,
        PlayerTurn,
        AITurn,
        RoundEnd,
        GameOver
    }
}
