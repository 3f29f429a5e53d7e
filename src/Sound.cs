/*
 * Wraps one sound effect instance so callers can play, pause, resume, stop and remove it and
 * adjust its volume, pitch and pan. Every member first checks that the instance exists and is not
 * disposed, so calls after Remove or after a failed creation do nothing or return defaults. Volume
 * also acts as a mute: it pauses the sound at zero and resumes it when raised again. A separate
 * data class holds audio and speed settings plus two ten-entry high score tables, either filled
 * with defaults or supplied by the caller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;

namespace WELNEVIK
{
    /// <summary>
    /// This class holds a single sound object and handles all of the state
    /// about that object, including filename, instance, current state, etc.
    /// </summary>
    public class Sound
    {
        private string filename;
        public SoundState state;
        private SoundEffectInstance instance;
        /// <summary>
        /// Any exception from CreateInstance is swallowed and instance stays null, so the object
        /// then reports IsDisposed as true and all its playback calls do nothing.
        /// </summary>
        public Sound(string filename, SoundEffect effect)
        {
            try
            {
                this.filename = filename;
                instance = effect.CreateInstance();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Stops before disposing and then clears the field, so a second Remove, or any later call,
        /// finds no instance and does nothing.
        /// </summary>
        public void Remove()
        {
            if (instance != null && !instance.IsDisposed)
            {
                instance.Stop();
                instance.Dispose();
                instance = null;
            }
        }
        /// <summary>
        /// Only a stopped sound takes the given volume, pitch and pan and starts again. A paused
        /// one just resumes with its existing settings, and one already playing is left untouched.
        /// </summary>
        public void Play(bool loop, float volume, float pitch, float pan)
        {
            if (instance != null && !instance.IsDisposed)
            {
                if (instance.State == SoundState.Stopped){
                    instance.Volume = volume;
                    instance.Pitch = pitch;
                    instance.Pan = pan;
                    // IsLooped follows each Play from Stopped, so a later Play with loop false
                    // plays once.
                    if (loop != instance.IsLooped)
                    {
                        instance.IsLooped = loop;
                    }
                    instance.Play();
                }
                else if (instance.State == SoundState.Paused)
                {
                    instance.Resume();
                }
            }
        }
        public void Pause()
        {
            if (instance != null && !instance.IsDisposed && instance.State == SoundState.Playing)
            {
                instance.Pause();
            }
        }
        public void Resume()
        {
            if (instance != null && !instance.IsDisposed && instance.State == SoundState.Paused)
            {
                instance.Resume();
            }
        }
        /// <summary>
        /// Stop is issued only when the sound is playing or paused, so stopping an already stopped
        /// sound is skipped.
        /// </summary>
        public void Stop()
        {
            if (instance != null && !instance.IsDisposed)
            {
                if (instance.State == SoundState.Playing || instance.State == SoundState.Paused)
                {
                    instance.Stop();
                }
            }
        }
        /// <summary>
        /// Reads return 0 when there is no live instance, the same value the setter stores for a
        /// muted sound.
        /// </summary>
        public float Volume
        {
            get
            {
                if (instance != null && !instance.IsDisposed)
                    return instance.Volume;
                return 0.0f;
            }
            set
            {
                if (instance != null && !instance.IsDisposed)
                {
                    // A volume of zero or less pauses the sound instead of leaving it playing
                    // silently, and a positive value resumes only a sound paused this way; for
                    // example 0.5 sets half volume and continues it.
                    bool muted = instance.Volume <= 0.0f;
                    // muted must be read before the new volume is written, because afterwards it
                    // would reflect the new value and a return from mute could not be detected.
                    if (value <= 0.0f)
                    {
                        instance.Volume = 0.0f;
                        instance.Pause();
                    }
                    else if (value > 1.0f)
                    {
                        // Values above 1 are clamped, so 1.5 becomes full volume 1.0 and, if the
                        // sound had been muted, it resumes.
                        instance.Volume = 1.0f;
                        if (muted)
                        {
                            // Resume acts only on a paused sound, so raising the volume of a
                            // stopped sound does not start it.
                            Resume();
                        }
                    }
                    else
                    {
                        instance.Volume = value;
                        if (muted)
                        {
                            Resume();
                        }
                    }
                }
            }
        }
        public float Pitch
        {
            get
            {
                if (instance != null && !instance.IsDisposed)
                {
                    return instance.Pitch;
                }
                return 0.0f;
            }
            set
            {
                // Clamped to the range -1 to 1, so 1.7 is stored as 1.0 and -3 as -1.0. With no
                // live instance the value is dropped.
                if (instance != null && !instance.IsDisposed)
                {
                    if (value < -1.0f)
                    {
                        instance.Pitch = -1.0f;
                    }
                    else if (value > 1.0f)
                    {
                        instance.Pitch = 1.0f;
                    }
                    else
                    {
                        instance.Pitch = value;
                    }
                }
            }
        }
        public float Pan
        {
            get
            {
                if (instance != null && !instance.IsDisposed)
                {
                    return instance.Pan;
                }
                return 0.0f;
            }
            set
            {
                // Clamped to -1 to 1 like Pitch, so 0.4 stays 0.4 and 2 becomes 1.0.
                if (instance != null && !instance.IsDisposed)
                {
                    if (value < -1.0f)
                    {
                        instance.Pan = -1.0f;
                    }
                    else if (value > 1.0f)
                    {
                        instance.Pan = 1.0f;
                    }
                    else
                    {
                        instance.Pan = value;
                    }
                }
            }
        }
        /// <summary>
        /// True only while the sound is actually playing. A paused or stopped sound, or one without
        /// an instance, reports false.
        /// </summary>
        public bool Playing
        {
            get
            {
                if (instance != null && !instance.IsDisposed && instance.State == SoundState.Playing)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// True both after Remove and when the instance was never created.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                if (instance == null || instance.IsDisposed)
                    return true;
                return false;
            }
        }
    }

    /// <summary>
    /// Class of game data to be saved when the game closes
    /// </summary>
    public class Gamedata
    {
        public int music;
        public int soundfx;
        public int gamespeed;
        public Highscore[] random;
        public Highscore[] constructive;
        /// <summary>
        /// Defaults set music and sound effects to 7 and game speed to 5, and fill both tables with
        /// ten new Highscore objects so no slot is null.
        /// </summary>
        public Gamedata()
        {
            music = 7;
            soundfx = 7;
            gamespeed = 5;
            random = new Highscore[10];
            constructive = new Highscore[10];
            for (int i = 0; i < 10; i++)
            {
                random[i] = new Highscore();
            }
            for (int i = 0; i < 10; i++)
            {
                constructive[i] = new Highscore();
            }
        }
        /// <summary>
        /// Keeps the passed arrays by reference and does not check their length, so changes the
        /// caller makes to them also show here.
        /// </summary>
        public Gamedata(int music, int soundfx, int gamespeed, Highscore[] random, Highscore[] constructive)
        {
            this.music = music;
            this.soundfx = soundfx;
            this.gamespeed = gamespeed;
            this.random = random;
            this.constructive = constructive;
        }
    }
}
