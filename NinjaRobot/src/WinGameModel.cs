using System;
using System.Drawing;
using System.Windows.Forms;
using NinjaRobot.Properties;

namespace NinjaRobot
{
    /// <summary>
    /// Credits screen. It starts the ending track looping and scrolls the credits image upward on a
    /// black square bitmap. When the scroll finishes, canRestart is set and the time is stamped. A
    /// key released after that, once five seconds have passed, returns to the intro and stops the
    /// music.
    /// </summary>
    class WinGameModel : IModel
    {
        #region Fields

        private readonly MainModel model;
        private bool canRestart;
        private bool keyPressed;
        private readonly Bitmap returnBitmap;

        private float offset;

        private DateTime endTime;

        #endregion

        #region Constructor

        public WinGameModel(MainModel model)
        {
            this.model = model;
            canRestart = false;
            keyPressed = false;
            SoundEngine.Instance.PlaySound(Constants.Ending, true);
            // Both sides use the credits width, so the frame is square.
            returnBitmap = new Bitmap(Resources.Credits.Width, Resources.Credits.Width);
            Graphics g = Graphics.FromImage(returnBitmap);
            g.Clear(Color.Black);
            g.Dispose();
            // The scroll starts just below the frame and moves 0.3 px per update until the
            // credits' bottom edge meets the frame's. For a 200-pixel frame and 500-pixel credits,
            // that is 500/0.3 ≈ 1667 updates, about 27 s at 16 ms.
            offset = returnBitmap.Height;
        }

        #endregion

        #region IModel

        public Bitmap Update()
        {
            if (offset > returnBitmap.Height - Resources.Credits.Height)
            {
                offset -= 0.3f;
                
            }
            else if (!canRestart)
            {
                canRestart = true;
                endTime = DateTime.Now;
                // Clearing the flag means only keys released after the scroll ends count toward
                // leaving.
                keyPressed = false;
            }

            Graphics g = Graphics.FromImage(returnBitmap);
            g.DrawImage(Resources.Credits, 0, (int)(offset));
            g.Dispose();
            return returnBitmap;
        }

        public void ProcessKeyDown(KeyEventArgs e)
        {
            
        }

        public void ProcessKeyUp(KeyEventArgs e)
        {
            keyPressed = true;
        }


        public void CheckState()
        {
            if (keyPressed && canRestart)
            {
                // Even after a key, the screen holds at least five seconds from the end of the
                // scroll.
                if ((DateTime.Now - endTime).TotalSeconds > 5)
                {
                    model.Intro();
                    SoundEngine.Instance.StopSound(Constants.Ending);
                }
            }
        }

        #endregion
    }
}
