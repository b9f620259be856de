/*
 * Declares a contract for loading sounds under a name, then controlling and querying their
 * playback by that name.
 */
namespace SoundEngine
{
    public interface ISoundEngine
    {
        void LoadSound(string name, string path);
        void PlaySound(string name);
        void PlaySound(string name, bool repeat);
        void PauseSound(string name);
        void StopSound(string name);
        bool IsSoundActive(string name);
    }
}
