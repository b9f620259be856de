/*
 * Delegate type for any method mapping a Tile to an int.
 */
namespace NinjaRobot
{
    public delegate int MaxDelegate(Tile t);
}
