/*
 * Enemy with a drawn image and bounding box, updated each level frame.
 */
using System.Drawing;

namespace NinjaRobot
{
    public interface IEnemy
    {
        RectangleF Rect { get; }

        Image Image { get; }

        void Update(LevelModel levelModel);
    }
}
