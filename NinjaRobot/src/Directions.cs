/*
 * Four directions plus None, used for gravity and collision sides.
 */
namespace NinjaRobot
{
    public enum Directions
    {
        None = 0, Up, Down, Left, Right
    }
}
