/*
 * Declares a two-value enum naming the card actions Draw and Stand.
 */
namespace MireNex.Game
{
    public enum CardActionType
    {
        Draw,
        Stand
    }
}
