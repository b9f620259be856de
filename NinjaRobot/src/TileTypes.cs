/*
 * Tile kinds; Wall, Spikes and Exit block movement, Empty does not.
 */
namespace NinjaRobot
{
    public enum TileTypes
    {
        Empty = 0, Wall, Spikes, Exit
    };
}
