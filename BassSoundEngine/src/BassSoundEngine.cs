using System;
using System.Collections.Generic;
using System.Threading;
using Un4seen.Bass;
using SoundEngine;

namespace BassSoundEngine
{
    /// <summary>
    /// Implementation of the ISoundEngine interface using the Bass library.
    /// </summary>
    public class BassSoundEngine : ISoundEngine
    {
        //A dictionary to store unique identifiers for the sounds loaded
        //into the sound engine
        private Dictionary<string, int> soundIDLookup;

        //A list of sounds we're repeating
        private List<string> repeatingSounds;

        //A thread that handles sound repetition
        private Thread repeatThread;

        /// <summary>
        /// Create a new instance of the Bass sound engine.
        /// </summary>
        public BassSoundEngine()
        {
            soundIDLookup = new Dictionary<string,int>();
            repeatingSounds = new List<string>();

            //Initialise the bass sound engine on the default sound device
            //at 44.1kHz using an invisible window.
            System.Windows.Forms.Form window = new System.Windows.Forms.Form();
            // Bass needs a window handle when it starts up; the form is never shown, and it only
            // supplies that handle.
            Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, window.Handle, null);

            repeatThread = new Thread(RepeatSounds);

            repeatThread.Name = "BassSoundEngine repeat sound thread";
            // As a background thread, the never-ending repeat loop does not keep the process alive
            // when the application exits.
            repeatThread.IsBackground = true;
            repeatThread.Start();
        }

        /// <summary>
        /// Constantly repeat sounds that need repeating.
        /// </summary>
        private void RepeatSounds()
        {
            while (true)
            {
                lock (repeatingSounds)
                {
                    // The whole loop runs under the lock on the repeat list, so StopSound and
                    // PlaySound wait for this pass to finish before they change the list.
                    foreach (string soundName in repeatingSounds)
                    {
                        //Restart the sound if it has stopped
                        if (Bass.BASS_ChannelIsActive(soundIDLookup[soundName]) == BASSActive.BASS_ACTIVE_STOPPED)
                        {
                            // The restart flag makes a stopped stream play again from its start,
                            // so a looping sound begins again each time it runs out.
                            Bass.BASS_ChannelPlay(soundIDLookup[soundName], true);
                        }
                    }
                }

                //Pause a little while before doing the next check
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Load the sound at the given path, providing it with a unique name.
        /// </summary>
        /// <param name="name">The name to give the sound in this engine.</param>
        /// <param name="path">The location of the file on the local machine.</param>
        public void LoadSound(string name, string path)
        {
            // Names have to be unique, and checking before the file is opened means no stream is
            // created for a name that will be rejected.
            if (soundIDLookup.ContainsKey(name))
            {
                throw new ArgumentException("The sound name '" +name+"' is already in use");
            }

            int soundID = Bass.BASS_StreamCreateFile(path,0,0,BASSFlag.BASS_DEFAULT);

            // Bass returns zero when a stream cannot be created, so the name is only recorded once
            // the file has loaded.
            if (soundID != 0)
            {
                soundIDLookup.Add(name, soundID);
            }
            else
            {
                throw new ArgumentException("Unable to load file '" +path+"'");
            }
        }

        /// <summary>
        /// Play the sound with the given name.  The sound will start at position zero
        /// if it is already loaded (i.e. it will "restart" sounds already playing).
        /// </summary>
        /// <param name="name">The unique sound name</param>
        public void PlaySound(string name)
        {
            PlaySound(name, false);
        }

        /// <summary>
        /// Play the sound with the given name repeatedly.  The sound will start at position zero
        /// if it is already loaded (i.e. it will "restart" sounds already playing).
        /// </summary>
        /// <param name="name">The unique sound name</param>
        public void PlaySound(string name, bool repeat)
        {
            CheckName(name);

            // Passing false makes a paused sound carry on from where it was paused; only a sound
            // that has stopped starts again from position zero.
            Bass.BASS_ChannelPlay(soundIDLookup[name], false);

            //If we're repeating the sound, we need to add it to the repeat
            //list and make sure it starts playing again when it stops
            if (repeat)
            {
                lock (repeatingSounds)
                {
                    // Checking first keeps each name in the list only once, so repeated calls to
                    // play with repeat do not add the same sound twice.
                    if (!repeatingSounds.Contains(name))
                    {
                        repeatingSounds.Add(name);
                    }
                }
            }

        }

        /// <summary>
        /// Checks the given sound name and raises an exception if it is invalid.
        /// </summary>
        /// <param name="name">The sound name to check</param>
        private void CheckName(string name)
        {
            // Each public method calls this check before it looks up the name, so a name that has
            // not been loaded gives an ArgumentException with the sound name in its message.
            if (!soundIDLookup.ContainsKey(name))
            {
                throw new ArgumentException("The sound name '" + name + "' has not been loaded");
            }
        }

        /// <summary>
        /// Pause the sound with the given name - the sound will resume from the same place
        /// if it is later played.
        /// </summary>
        /// <param name="name">The name of the sound to pause</param>
        public void PauseSound(string name)
        {
            CheckName(name);

            Bass.BASS_ChannelPause(soundIDLookup[name]);
        }

        /// <summary>
        /// Stop the sound with the given name - the sound will play from the beginning
        /// if it is later played.
        /// </summary>
        /// <param name="name">The name of the sound to stop</param>
        public void StopSound(string name)
        {
            CheckName(name);

            //If the sound is repeating, stop it repeating
            lock (repeatingSounds)
            {
                // Removing a name that is not in the list does nothing, so a sound that is not
                // repeating can be stopped as well.
                repeatingSounds.Remove(name);
            }

            Bass.BASS_ChannelStop(soundIDLookup[name]);
            // Stopping alone leaves the position where it was, so it is set back to zero here so
            // that the next play starts from the beginning.
            Bass.BASS_ChannelSetPosition(soundIDLookup[name], 0);
        }

        /// <summary>
        /// Checks whether or not the sound with the given name is currently playing
        /// </summary>
        /// <param name="name">The name of the sound to check</param>
        /// <returns>True if the sound is currently playing, false otherwise</returns>
        public bool IsSoundActive(string name)
        {
            //We include a null test here - we don't want to throw an exception,
            //and we want to return false (because no sound named 'null' can be active!)
            return (name != null && soundIDLookup.ContainsKey(name) && Bass.BASS_ChannelIsActive(soundIDLookup[name]) == BASSActive.BASS_ACTIVE_PLAYING);
        }
    }
}
