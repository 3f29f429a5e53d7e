/*
 * Enumerates the seven menu states, from Main to Game.
 */
namespace WELNEVIK
{
    public enum MenuState
    {
        Main,
        Mode,
        Ended,
        Highscore,
        Options,
        Howto,
        Game,
    }
}
