/*
 * Implements the sound contract with no effect: every load, play, pause and stop call does
 * nothing.
 */
namespace SoundEngine
{
    public class NullSoundEngine : ISoundEngine
    {
        #region ISoundEngine Members

        public void LoadSound(string name, string path)
        {
        }

        public void PlaySound(string name)
        {
        }

        public void PlaySound(string name, bool repeat)
        {
        }

        public void PauseSound(string name)
        {
        }

        public void StopSound(string name)
        {
        }

        public bool IsSoundActive(string name)
        {
            // Always false, since this engine never loads or plays anything.
            return false;
        }

        #endregion
    }
}
