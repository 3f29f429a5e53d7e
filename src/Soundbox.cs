using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace WELNEVIK
{
    /// <summary>
    /// Manages all sounds used within the game. It plays sounds with adjusted volume, 
    /// pitch and pan. Sounds are only looked up once and then added to the list, 
    /// since we need only the reference to the sound, not rebuild again and again.
    /// </summary>
    public class Soundbox
    {
        //
        // Singleton Pattern
        //
        #region Singleton

        /// <summary>
        /// Singleton behaviour enables only one instance of this
        /// class existing at one time.
        /// </summary>
        private static Soundbox soundbox;

        /// <summary>
        /// Creates the Soundbox.
        /// </summary>
        /// <param name="content">The content manager to load the sounds via.</param>
        public static void Create(ContentManager content)
        {
            // Only the first call builds the instance; later calls with another content manager
            // are ignored and keep the sounds loaded before.
            if (soundbox == null)
            {
                soundbox = new Soundbox(content);
            }
        }

        /// <summary>
        /// Forbids public constructor utilization.
        /// </summary>
        private Soundbox(ContentManager content)
        {
            this.content = content;
            // The dictionary is static although it is filled by the instance, so CreateSound and
            // Play throw until Create has run once.
            sounds = new Dictionary<string, SoundEffect>();

            // Load all sounds used within the game.
            AddSound("title", @"sounds\title");
            // Each short name may be added only once; Dictionary.Add throws on a duplicate key,
            // which would abort construction.
            AddSound("click", @"sounds\click");
            AddSound("buzz", @"sounds\buzz");
            AddSound("tada", @"sounds\tada");
            AddSound("E3", @"sounds\E3");
            AddSound("E4", @"sounds\E4");
            AddSound("G3", @"sounds\G3");
            AddSound("G4", @"sounds\G4");
        }

        ContentManager content;
        static Dictionary<string, SoundEffect> sounds;

        /// <summary>
        /// Loads a sound and adds it to the sound library.
        /// </summary>
        /// <param name="name">The short name of the sound.</param>
        /// <param name="filepath">The path relative to the content folder where to find the sound.</param>
        void AddSound(string name, string filepath)
        {
            // The effect is loaded once here and shared by every later Play and CreateSound call.
            sounds.Add(name, content.Load<SoundEffect>(filepath));
        }

        /// <summary>
        /// Use this to compose your own sounds.
        /// </summary>
        /// <param name="tag">One of the sound Names - found in the constructor.</param>
        /// <returns>A reference to a sound within the libraries.</returns>
        public static Sound CreateSound(string tag)
        {
            // An unknown tag throws KeyNotFoundException; only the names registered in the
            // constructor are valid.
            return new Sound(tag, sounds[tag]);
        }

        /// <summary>
        /// Plays a sound that is registered in the content.
        /// </summary>
        /// <param name="name">Name as in AddSound.</param>
        /// <param name="pitch">-1 to 1</param>
        /// <param name="pan">-1 to 1</param>
        public static void Play(string name, float pitch = 0f, float pan = 0f)
        {
            // Specify nothing is to be played.
            if (name == null)
            {
                // A null name is the way to ask for silence, so callers can pass it without a
                // check.
                return;
            }

            // The stored effect volume runs 0 to 10 and is scaled to the 0 to 1 range Play
            // expects, e.g. 7 gives 0.7.
            sounds[name].Play(WELNEVIK.SoundFX / 10f, pitch, pan);
        }
        #endregion
    }
}
