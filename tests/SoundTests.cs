/*
 * Tests BassSoundEngine, NullSoundEngine and the static SoundEngine categories in real time, so
 * the assertions rest on sleeps measured against a one-second file. The assembly attribute turns
 * off parallel test runs. These tests and the other test classes swap the shared
 * SoundEngine.Instance and depend on elapsed time.
 */
using System;
using System.Threading;
using SoundEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NinjaRobot.Tests
{
    /// <summary>
    /// The sound parts, over the BASS stand-in. Sound/died1.wav and died2.wav are silent and 1 s long.
    /// </summary>
    public class SoundTests
    {
        /// <summary>
        /// Lasts 1 s, so each sleep below is a fraction of its length.
        /// </summary>
        private const string OneSecond = "Sound/died1.wav";

        [Fact]
        public void BassSoundEngine_PlaysPausesStopsAndRepeats()
        {
            var engine = new BassSoundEngine.BassSoundEngine();
            engine.LoadSound("a", OneSecond);

            engine.PlaySound("a");
            Assert.True(engine.IsSoundActive("a"));
            Thread.Sleep(600);
            // Paused at 0.6 s; a paused sound does not count as active.
            engine.PauseSound("a");
            Assert.False(engine.IsSoundActive("a"));
            Thread.Sleep(600);
            engine.PlaySound("a");
            Assert.True(engine.IsSoundActive("a"));
            Thread.Sleep(600);
            Assert.False(engine.IsSoundActive("a")); // carried on from 0.6 s, so it has ended

            // Stopped at 0.5 s, then played for 0.7 s. Had stop kept the position, 1.2 s would be
            // past the end, so the sound stays active only if it restarted.
            engine.PlaySound("a");
            Thread.Sleep(500);
            engine.StopSound("a");
            Assert.False(engine.IsSoundActive("a"));
            engine.PlaySound("a");
            Thread.Sleep(700);
            Assert.True(engine.IsSoundActive("a")); // started again from the beginning

            // The true argument repeats the sound. After 1.3 s, past the 1 s length, it is still
            // active until stopped.
            engine.PlaySound("a", true);
            Thread.Sleep(1300);
            Assert.True(engine.IsSoundActive("a"));
            engine.StopSound("a");
            Thread.Sleep(300);
            Assert.False(engine.IsSoundActive("a"));
        }

        [Fact]
        public void BassSoundEngine_RejectsBadNamesAndFiles()
        {
            var engine = new BassSoundEngine.BassSoundEngine();
            engine.LoadSound("a", OneSecond);

            // Loading a name twice, or using a name never loaded, throws ArgumentException naming
            // it.
            Assert.Contains("'a'", Assert.Throws<ArgumentException>(() => engine.LoadSound("a", OneSecond)).Message);
            Assert.Contains("'b'", Assert.Throws<ArgumentException>(() => engine.PlaySound("b")).Message);
            Assert.Throws<ArgumentException>(() => engine.PauseSound("b"));
            Assert.Throws<ArgumentException>(() => engine.StopSound("b"));
            // maps.nrwg is not audio, so the load fails with the path in the message, and 'c'
            // stays unknown.
            Assert.Contains("maps.nrwg", Assert.Throws<ArgumentException>(() => engine.LoadSound("c", "maps.nrwg")).Message);
            Assert.Throws<ArgumentException>(() => engine.PlaySound("c"));
            // IsSoundActive returns false for null or unknown names instead of throwing.
            Assert.False(engine.IsSoundActive(null));
            Assert.False(engine.IsSoundActive("b"));
        }

        [Fact]
        public void NullSoundEngine_TakesEveryCallAndPlaysNothing()
        {
            ISoundEngine engine = new NullSoundEngine();
            // Accepts a missing file and a name never loaded without throwing, and never reports a
            // sound as active.
            engine.LoadSound("a", "no such file");
            engine.PlaySound("a", true);
            engine.PlaySound("never loaded");
            Assert.False(engine.IsSoundActive("a"));
            engine.PauseSound("a");
            engine.StopSound("a");
        }

        [Fact]
        public void Categories_PlayARandomMember()
        {
            SoundEngine.SetInstance(new BassSoundEngine.BassSoundEngine());
            // Members are named by category and index in the order added, here test0 and test1.
            SoundEngine.AddSoundToCategory("test", OneSecond);
            SoundEngine.AddSoundToCategory("test", "Sound/died2.wav");

            string played = SoundEngine.PlayCategorySound("test");
            Assert.Contains(played, new[] { "test0", "test1" });
            Assert.True(SoundEngine.Instance.IsSoundActive(played));
            // An unknown category plays nothing and returns an empty string.
            Assert.Equal(string.Empty, SoundEngine.PlayCategorySound("unknown"));
        }
    }
}
