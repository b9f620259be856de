/*
 * Title screen that starts the intro track looping unless it is already playing, then waits for
 * input. Return only sets a flag. The next CheckState, called by MainModel each tick, stops the
 * music and starts the game. After 30 seconds on this screen, CheckState switches to the
 * instructions screen.
 */
using System.Drawing;
using System;
using System.Windows.Forms;
using NinjaRobot.Properties;

namespace NinjaRobot
{
    class IntroModel : IModel
    {
        private MainModel model;
        private bool shouldStartGame;
        private DateTime startTime;

        public IntroModel(MainModel model)
        {
            this.model = model;
            // Skipping when the track is still active means re-entering the intro does not start
            // the music over from the beginning.
            if (!SoundEngine.Instance.IsSoundActive(Constants.Intro))
            {
                SoundEngine.Instance.PlaySound(Constants.Intro, true);
            }
            startTime = DateTime.Now;
        }


        public Bitmap Update()
        {
            return Resources.intro;
        }

        public void ProcessKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                shouldStartGame = true;
            }
            
        }
        public void ProcessKeyUp(KeyEventArgs e) { }


        public void CheckState()
        {
            if (shouldStartGame)
            {
                SoundEngine.Instance.StopSound(Constants.Intro);
                model.StartGame();
            }
            // The clock runs from construction, so each new IntroModel gets a fresh 30-second
            // window.
            if ((DateTime.Now - startTime).TotalSeconds > 30)
            {
                model.Instructions();
            }
        }
    }
}
