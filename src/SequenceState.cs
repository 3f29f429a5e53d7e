/*
 * Enumerates the five sequence states, from Start through Gameover.
 */
namespace WELNEVIK
{
    public enum SequenceState
    {
        Start,
        Demonstrate,
        Next,
        Imitate,
        Gameover,
    }
}
