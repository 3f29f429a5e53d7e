namespace WELNEVIK
{
    /// <summary>
    /// A very simple structure to use with the highscores.
    /// </summary>
    public class Highscore
    {
        public string name;     // Name of the player.
        public int points;      // Points earned.

        public Highscore()
        {
            // The default entry fills empty highscore slots with zero points, so any real score
            // ranks above it.
            this.name = "Empty";
            this.points = 0;
        }

        public Highscore(string name, int points)
        {
            this.name = name;
            this.points = points;
        }
    }
}
