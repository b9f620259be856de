/*
 * Holds string keys; Jump, Gravity and DiedCategory are handed to SoundEngine when the player
 * jumps, switches gravity or dies.
 */
namespace NinjaRobot
{
    static class Constants
    {
        public const string Intro = "intro";
        public const string Ending = "ending";
        public const string Jump = "jump";
        public const string Gravity = "gravity";
        public const string MusicCategory = "music";
        public const string DiedCategory = "died";
        public const string CommercialCategory = "commercial";
    }
}
