/*
 * Shows a flickering break screen while one randomly chosen commercial sound plays, then returns
 * to the current level. The constructor starts the sound and keeps its name. Each tick, MainModel
 * calls CheckState and then Update, and CheckState reloads the level once that sound stops.
 */
using System.Drawing;
using System.Windows.Forms;
using NinjaRobot.Properties;

namespace NinjaRobot
{
    class CommercialModel : IModel
    {
        private MainModel model;

        private Bitmap image;
        private Graphics g;
        private string commercialName;

        public CommercialModel(MainModel model)
        {
            this.model = model;
            image = new Bitmap(100, 100);
            this.g = Graphics.FromImage(image);
            commercialName = SoundEngine.PlayCategorySound(Constants.CommercialCategory);
        }

        public Bitmap Update()
        {
            // Every frame clears the 100×100 bitmap to a new random colour, each channel 0–254, so
            // the background flickers behind the image.
            g.Clear(Color.FromArgb(Rand.Next(255), Rand.Next(255), Rand.Next(255)));
            g.DrawImage(Resources.commercial, 5, 5);
            return image;
        }

        public void ProcessKeyDown(KeyEventArgs e)
        {
            
        }

        public void ProcessKeyUp(KeyEventArgs e)
        {
            
        }


        public void CheckState()
        {
            // Polling by name works because PlayCategorySound returned the generated name of the
            // sound it started.
            if (!SoundEngine.Instance.IsSoundActive(commercialName))
            {
                model.CurrentLevel();
            }
        }
    }
}
