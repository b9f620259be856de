/*
 * Anything LevelModel.Move can shift: its rectangle is tested, then X and Y adjusted.
 */
using System.Drawing;

namespace NinjaRobot
{
    public interface IMovable
    {
        RectangleF Rect { get; }
        float X {get;set;}
        float Y {get;set;}
    }
}
