/*
 * Declares two void delegates, one parameterless and one taking a PlayerIndex.
 */
using Microsoft.Xna.Framework;

namespace WELNEVIK {
    public delegate void Callback();

    public delegate void CallbackIndex(PlayerIndex index);
}
