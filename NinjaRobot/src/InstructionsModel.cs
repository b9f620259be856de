/*
 * Scrolls the instructions image upward over black by 0.3 pixels per frame, starting just below
 * the view. Any key press, or the image scrolling fully past the top, returns to the intro through
 * MainModel.Intro.
 */
using System.Drawing;
using System.Windows.Forms;
using NinjaRobot.Properties;

namespace NinjaRobot
{
    class InstructionsModel : IModel
    {
        MainModel model;

        Bitmap returnBitmap;
        float offset;

        public InstructionsModel(MainModel model)
        {
            this.model = model;

            // Square surface: both sides use the image's width, so the visible window is as tall
            // as it is wide.
            returnBitmap = new Bitmap(Resources.Instructions.Width,
                Resources.Instructions.Width);

            Graphics g = Graphics.FromImage(returnBitmap);
            g.Clear(Color.Black);
            g.Dispose();

            // The image's top starts at the surface's bottom edge, so it scrolls in from below.
            this.offset = returnBitmap.Height;
        }

        public Bitmap Update()
        {
            offset -= 0.3f;
            Graphics g = Graphics.FromImage(returnBitmap);
            g.Clear(Color.Black);
            g.DrawImage(Resources.Instructions, 0, (int)offset);
            g.Dispose();

            return returnBitmap;
        }

        public void ProcessKeyDown(KeyEventArgs e)
        {
            model.Intro();
        }

        public void ProcessKeyUp(KeyEventArgs e)
        {
        }

        public void CheckState()
        {
            if(offset < -Resources.Instructions.Height)
            {
                model.Intro();
            }
        }
    }
}
