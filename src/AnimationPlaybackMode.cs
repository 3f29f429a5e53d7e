/*
 * Enumerates the three animation playback modes: All, Celebrate and Wave.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace WELNEVIK {
	public enum AnimationPlaybackMode {
		All,
		Celebrate,
		Wave,
	}
}
