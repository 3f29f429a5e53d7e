/*
 * Enumerates the two game modes, Random and Constructive, as named values.
 */
using System;

namespace WELNEVIK
{
    public enum GameMode
    {
        Random,
        Constructive,
    }
}
