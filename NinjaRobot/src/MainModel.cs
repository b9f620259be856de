/*
 * Top-level state machine that owns the active screen model and the list of levels read from disk.
 * The form calls Update and the key handlers, and these pass through to currentModel. Each Update
 * first runs the screen's CheckState, which may call back into Intro, StartGame, CurrentLevel,
 * NextLevel, Commercial, PauseLevelMusic or Instructions to replace the screen. It then renders
 * whatever screen is current. It also keeps level music going, picking another random track when
 * one ends unless the music is paused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace NinjaRobot
{
    public class MainModel : IModel
    {
        /// <summary>
        /// The one screen that currently receives input and produces frames; the transition methods
        /// below replace it.
        /// </summary>
        private IModel currentModel { get; set; }
        private List<Map> maps { get; set; }
        private int currentMapIndex { get; set; }

        private XmlSerializer xs = new XmlSerializer(typeof(List<Map>));

        private DateTime lastCommercialTime { get; set; }

        private string currentLevelMusic;
        private bool musicIsPaused;

        #region Constructor
        public MainModel()
        {
            // MinValue makes the first Commercial call see a huge gap, so it goes straight back to
            // the level.
            lastCommercialTime = DateTime.MinValue;
            // The maps file must exist and deserialize as a List<Map>, or construction throws
            // before any screen is set.
            using (StreamReader sr = new StreamReader("maps.nrwg"))
            {
                maps = (List<Map>)xs.Deserialize(sr);
            }
            
            Intro();
        }

        #endregion

        #region IModel Methods
        public Bitmap Update()
        {
            // A null track means no game is in progress, and paused means a screen has
            // deliberately silenced the music; only otherwise is a finished track replaced.
            if (currentLevelMusic != null && !musicIsPaused && !SoundEngine.Instance.IsSoundActive(currentLevelMusic))
            {
                currentLevelMusic = SoundEngine.PlayCategorySound(Constants.MusicCategory);
            }
            // CheckState runs before Update, so a screen change it triggers is already drawn in
            // this tick.
            currentModel.CheckState();
            return currentModel.Update();
        }

        public void ProcessKeyDown(KeyEventArgs e)
        {
            currentModel.ProcessKeyDown(e);
        }

        public void ProcessKeyUp(KeyEventArgs e)
        {
            currentModel.ProcessKeyUp(e);
            if (e.KeyCode == Keys.N)
            {
                SelectMusic();
            }
        }


        /// <summary>
        /// State checks for the root happen inside Update, so this entry point just throws.
        /// </summary>
        public void CheckState()
        {
            throw new NotSupportedException();
        }
        #endregion


        internal void Intro()
        {
            currentModel = new IntroModel(this);
        }

        internal void StartGame()
        {
            currentMapIndex = 0;

            // An existing track carries over into a restart. WinGame clears it, so a new game
            // after winning picks a fresh one.
            if (currentLevelMusic == null)
            {
                SelectMusic();
            }
            
            CurrentLevel();
        }

        private void SelectMusic()
        {
            if (currentLevelMusic != null)
            {
                SoundEngine.Instance.StopSound(currentLevelMusic);
            }
            currentLevelMusic = SoundEngine.PlayCategorySound(Constants.MusicCategory);
        }

        internal void NextLevel()
        {
            // With three maps, leaving index 2 makes the index 3, which equals Count, so the game
            // is won instead of loading a level.
            currentMapIndex++;
            if (currentMapIndex < maps.Count)
            {
                CurrentLevel();
            }
            else
            {
                WinGame();
            }
        }

        private void WinGame()
        {
            SoundEngine.Instance.PauseSound(currentLevelMusic);
            currentLevelMusic = null;
            currentModel = new WinGameModel(this);
        }

        internal void Commercial()
        {
            // A commercial appears only when the previous call came less than 15 s ago; otherwise
            // the level reloads at once. The timestamp resets either way, so calls 10 s apart show
            // a commercial on the second call.
            if ((DateTime.Now - lastCommercialTime).TotalSeconds < 15)
            {
                currentModel = new CommercialModel(this);
            }
            else
            {
                CurrentLevel();
            }

            lastCommercialTime = DateTime.Now;
        }

        internal void CurrentLevel()
        {
            // Each entry plays a fresh Copy, so changes made during play never touch the stored
            // map and a retry starts from the original layout.
            currentModel = new LevelModel(maps[currentMapIndex].Copy(), this);
            // Only music paused through PauseLevelMusic resumes here.
            if (currentLevelMusic != null && musicIsPaused)
            {
                musicIsPaused = false;
                SoundEngine.Instance.PlaySound(currentLevelMusic);
            }
        }

        internal void PauseLevelMusic()
        {
            if (currentLevelMusic != null)
            {
                musicIsPaused = true;
                SoundEngine.Instance.PauseSound(currentLevelMusic);
            }
        }

        internal void Instructions()
        {
            currentModel = new InstructionsModel(this);
        }
    }
}
