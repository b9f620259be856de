/*
 * One game screen: Update returns the frame, keys feed input, CheckState switches screens.
 */
using System.Windows.Forms;
using System.Drawing;

namespace NinjaRobot
{
    public interface IModel
    {
        Bitmap Update();
        void ProcessKeyDown(KeyEventArgs e);
        void ProcessKeyUp(KeyEventArgs e);
        void CheckState();
    }
}
