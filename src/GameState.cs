/*
 * Enumerates the top-level game states: Title, Menu and Play.
 */
namespace WELNEVIK
{
    public enum GameState
    {
        Title,
        Menu,
        Play,
    }
}
