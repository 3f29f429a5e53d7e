#region Using Statements
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace WELNEVIK
{
    /// <summary>
    /// Saves settings and highscores of the player in a Container. Containers are readable :/
    /// </summary>
    public class Storage : GameComponent
    {
        #region Fields and Constructor


        Stream stream;
        StorageDevice device;
        StorageContainer container;
        XmlSerializer serializer;
        public enum State { None = 0, Invalid = 1, Valid = 2 };
        State state;
        
        /// <summary>
        /// Set by SelectDevice and cleared by Update once the selector has been opened, so the
        /// selector opens only when the Guide is free.
        /// </summary>
        bool pendent;     // is there a valid Storage awaiting the standard title device ? Changes in game-update routine wait until this is false (device selection over).
        volatile bool devbusy;     // Is Device Selection busy ?
        volatile bool conbusy;     // Is Container Selection busy ?

        /// <summary>
        /// Creates a Storage component instance.
        /// </summary>
        public Storage() : base(WELNEVIK.Game)
        {
            // The component registers itself, so constructing it is enough to have Update called
            // each frame.
            WELNEVIK.Game.Components.Add(this);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Specifies the status of the gamedata to show on the options.
        /// </summary>
        public State Status
        {
            get { return state; }
            set { state = value; }
        }
        #endregion

        #region Device Selection

        /// <summary>
        /// Starts device selection.
        /// </summary>
        public void SelectDevice()
        {
            // A device that is already valid is kept; a new selection starts only after none or a
            // failed one.
            if (state != State.Valid)
            {
                device = null;
                devbusy = true;
                pendent = true;
            }
        }

        /// <summary>
        /// Completes device selection.
        /// </summary>
        /// <param name="result">Async result to select a device with.</param>
        private void SetDevice(IAsyncResult result)
        {
            // devbusy stays true until the selector completes; LoadGameData and SaveGameData spin
            // on it.
            if (result.IsCompleted == true)
            {
                device = StorageDevice.EndShowSelector(result);
                devbusy = false;
            }

            if (device != null)
            {
                // Settings are loaded before the state becomes Valid, so the options see the
                // loaded values.
                LoadGameData();

                // Replay title music.
                WELNEVIK.PlayMusic();
                state = State.Valid;
            }
            else
            {
                try
                {
                    do { } while (Guide.IsVisible);
                    string title = "Warning";
                    string message = "You did not select a valid title storage device. Your configuration will not be saved!\n\nDo you want to retry?";
                    string[] options = { "Yes. Select new storage.", "No. Continue without storage." };
                    // This async box hands the answer to ReselectDevice; option 0 is the retry.
                    Guide.BeginShowMessageBox(title, message, options, 0, MessageBoxIcon.Warning, ReselectDevice, null);
                }
                catch { }
            }
        }

        /// <summary>
        /// Actually reselects a device, if assigned by user.
        /// </summary>
        /// <param name="ar"></param>
        private void ReselectDevice(IAsyncResult ar)
        {
            int? choice = Guide.EndShowMessageBox(ar);

            // A null choice means the box was dismissed without an answer, treated like declining.
            if (choice == null)
            {
                AssignDefaultGamedata();
                state = State.Invalid;
            }
            else if (choice == 0)
            {
                // Retry goes through SelectDevice, so Update shows the selector again once the
                // Guide has closed.
                SelectDevice();
            }
            else
            {
                AssignDefaultGamedata();
                state = State.Invalid;
            }
        }

        #endregion

        #region Container Selection
        /// <summary>
        /// Opens the container and returns true on success.
        /// </summary>
        /// <returns>true if success, otherwise false.</returns>
        private bool OpenContainer()
        {
            try
            {
                conbusy = true;
                // The container name is the key for both loading and saving; changing it orphans
                // saved data.
                IAsyncResult result = device.BeginOpenContainer("Color-Sense-Gamedata", new AsyncCallback(ContainerReady), null);
                // Blocks until the container is open; conbusy is cleared by ContainerReady on the
                // same completion.
                result.AsyncWaitHandle.WaitOne();
                container = device.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the container.
        /// </summary>
        private void CloseContainer()
        {
            try
            {
                if (stream != null)
                {
                    stream.Close();
                }

                if (container != null)
                {
                    container.Dispose();
                }
            }
            catch { }
        }

        /// <summary>
        /// async call for container.
        /// </summary>
        /// <param name="result"> result </param>
        private void ContainerReady(IAsyncResult result)
        {
            // Loading and saving spin on this flag after opening the container.
            conbusy = false;
        }

        #endregion

        #region Saving & Loading

        /// <summary>
        /// Load game-data from a storage (Title-Storage is the only storage available)
        /// </summary>
        public void LoadGameData()
        {
            Gamedata settings = new Gamedata();

            // Waits for any running device selection so a device picked just now is used.
            do { } while (devbusy);

            if(device != null && device.IsConnected)
            {
                if (OpenContainer() == true)
                {
                    // Wait until container has been created.
                    do { } while (conbusy);

                    // The file may exist or not.
                    if (container.FileExists("Configuration") == false)
                    {
                        // Without the file, defaults are applied and the container closed, then
                        // opening the file below fails and defaults are used again.
                        CloseContainer();

                        // No game-data yet. Standard settings.
                        AssignGamedata(ref settings);
                    }

                    // Load the file. If reading fails, standard settings are used.
                    try
                    {
                        stream = container.OpenFile("Configuration", FileMode.Open);

                        serializer = new XmlSerializer(typeof(Gamedata));
                        settings = (Gamedata)serializer.Deserialize(stream);
                    }
                    catch
                    {
                        // A missing or unreadable file falls back to the default settings instead
                        // of failing.
                        settings = new Gamedata();
                    }

                    CloseContainer();
                }
            }

            // Runs on every path, so the game always receives settings, defaults included, even
            // without a device.
            AssignGamedata(ref settings);
        }
         
        /// <summary>
        /// Assigns the gamedata.
        /// </summary>
        /// <param name="gamedata"></param>
        private void AssignGamedata(ref Gamedata gamedata)
        {
            // Apply to Game.
            WELNEVIK.Music = gamedata.music;
            // SoundFX is the 0 to 10 value that Soundbox divides by 10 when playing.
            WELNEVIK.SoundFX = gamedata.soundfx;
            WELNEVIK.GameSpeed = gamedata.gamespeed;
            WELNEVIK.High_Random = gamedata.random;
            WELNEVIK.High_Constructive = gamedata.constructive;
        }

        /// <summary>
        /// Standard settings of the game in case loading the setings failes.
        /// </summary>
        private void AssignDefaultGamedata()
        {
            // A fresh Gamedata carries the default values, used when no storage is chosen.
            Gamedata backup = new Gamedata();
            AssignGamedata(ref backup);
        }

        /// <summary>
        /// Save game-data to a storage.
        /// </summary>
        public void SaveGameData(int music, int soundfx, int gamespeed, Highscore[] random, Highscore[] constructive)
        {
            Gamedata settings = new Gamedata(music, soundfx, gamespeed, random, constructive);

            if (settings != null)
            {
                do { } while (devbusy);

                if (device != null && device.IsConnected)
                {
                    if (OpenContainer() == true)
                    {
                        do { } while (conbusy);
                        // Ok, the container is opened.
                        // Delete potential last saving.
                        if (container.FileExists("Configuration"))
                        {
                            // The old file is removed first so the new one is written from
                            // scratch.
                            container.DeleteFile("Configuration");
                        }

                        try
                        {
                            stream = container.CreateFile("Configuration");
                            serializer = new XmlSerializer(typeof(Gamedata));
                            serializer.Serialize(stream, settings);
                        }
                        catch
                        {
                            // Failed Saving.
                        }

                        // Closes the stream as well, which writes out the serialized data.
                        CloseContainer();
                    }
                }
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="time">Provides a snapshot of timing values.</param>
        public override void Update(GameTime time)
        {
            try
            {
                // Can set title storage now, if there is one pendent and the guide is no longer visible.
                if (pendent && !Guide.IsVisible)
                {
                    // The selector cannot be opened while the Guide is showing, so the request
                    // waits here each frame.
                    StorageDevice.BeginShowSelector(new AsyncCallback(SetDevice), null);
                    // Cleared only after the selector call succeeds; if it throws, the next frame
                    // tries again.
                    pendent = false;
                }
            }
            catch { }

            base.Update(time);
        }
        #endregion        
        
    }
}
