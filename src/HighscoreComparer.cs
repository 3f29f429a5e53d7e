/*
 * Orders highscores by descending points, so higher scores sort first; identical or null entries
 * compare as equal.
 */
using System.Collections.Generic;

namespace WELNEVIK
{
    class HighscoreComparer : IComparer<Highscore>
    {
        public int Compare(Highscore h1, Highscore h2)
        {
            if (h1 != h2 && h1 != null && h2 != null)
            {
                // With 10 against 20 points this returns 1, placing the 20 first.
                if (h1.points < h2.points)
                {
                    return 1;
                }
                if (h1.points == h2.points)
                {
                    return 0;
                }

                return -1;
            }
            return 0;
        }
    }
}
