/*
 * One shared Random, so all callers draw from a single sequence instead of seeding new instances.
 * Upper bounds are exclusive: Next(255) gives 0–254.
 */
namespace NinjaRobot
{
    static class Rand
    {
        private static System.Random rand = new System.Random();

        public static int Next()
        {
            return rand.Next();
        }

        public static int Next(int maxValue)
        {
            return rand.Next(maxValue);
        }

        public static int Next(int minValue, int maxValue)
        {
            return rand.Next(minValue, maxValue);
        }
    }
}
