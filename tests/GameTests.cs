/*
 * Drives the whole game through MainForm and MainModel with real sounds. It checks results by
 * reading pixels of a rendered frame and by asking the shared sound engine which named sounds are
 * active. Static fields keep one shown form and the engine it installed across test instances. The
 * constructor puts that engine back and stops every known sound, so each test starts silent. Until
 * advances frames in real time, because deaths, commercials and music changes only show after time
 * passes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using NinjaRobot.Properties;
using Xunit;

namespace NinjaRobot.Tests
{
    /// <summary>
    /// The game as MainForm starts it, with the shipped Sound folder and maps.nrwg. Level 1 has
    /// spikes to the left of the start and the exit to the right; level 2 has the exit to the right.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Static because xUnit builds a new instance of the class for each test, while the form
        /// must be shown only once.
        /// </summary>
        private static MainForm form;
        /// <summary>
        /// The engine in place once the form has loaded. LevelTests and SoundTests replace
        /// SoundEngine.Instance, so it is kept here to be restored.
        /// </summary>
        private static global::SoundEngine.ISoundEngine engine;
        private static readonly string[] Music = { "music0", "music1" };
        /// <summary>
        /// Every sound name a test here checks; the constructor stops each one.
        /// </summary>
        private static readonly string[] Sounds = { "intro", "ending", "music0", "music1", "died0", "died1", "commercial0", "commercial1" };

        /// <summary>
        /// Shows the form once, which runs MainForm_Load, and silences what earlier tests left playing.
        /// </summary>
        public GameTests()
        {
            if (form == null)
            {
                form = new MainForm();
                form.Show();
                engine = SoundEngine.Instance;
            }
            // Without this, a test run after LevelTests or SoundTests could query the engine those
            // classes installed instead of this one.
            SoundEngine.SetInstance(engine);
            foreach (string sound in Sounds)
            {
                // Stopping leftovers keeps a sound started by an earlier test from passing an
                // Active check.
                engine.StopSound(sound);
            }
        }

        private static bool Active(params string[] names)
        {
            // True when at least one of the names is playing, and false when no names are given.
            return names.Any(engine.IsSoundActive);
        }

        private static Color Pixel(IModel model, int x, int y)
        {
            // Renders one frame and reads one pixel. FromArgb(ToArgb()) keeps only the ARGB value,
            // so Color.Equals compares colour alone.
            return Color.FromArgb(model.Update().GetPixel(x, y).ToArgb());
        }

        private static Color ColourOf(Bitmap image)
        {
            // A resource's top-left pixel is the colour the tests expect where that image is
            // drawn.
            return Color.FromArgb(image.GetPixel(0, 0).ToArgb());
        }

        /// <summary>
        /// Runs frames at the game's pace until the condition holds, for at most the given time.
        /// </summary>
        private static void Until(IModel model, Func<bool> condition, double seconds)
        {
            // Uses a wall-clock deadline rather than a frame count, since sound playback sets when
            // deaths and commercials end.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                model.Update();
                // About 16 ms per frame, roughly sixty frames a second.
                Thread.Sleep(16);
            }
            // Checked once more after the loop, so a timeout fails the test here.
            Assert.True(condition());
        }

        private static MainModel StartLevelOne()
        {
            var model = new MainModel();
            // Return on the intro screen starts level 1, and the Update advances one frame into
            // it.
            model.ProcessKeyDown(new KeyEventArgs(Keys.Return));
            model.Update();
            return model;
        }

        [Fact]
        public void Start_ShowsTheIntroWithItsMusic()
        {
            // Reads the private model field by reflection to check that the form runs a MainModel.
            Assert.IsType<MainModel>(typeof(MainForm).GetField("model", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
            Assert.Equal("Ninja Robot Winning Gameshow - gamestudio.example", form.Text);
            Assert.NotNull(form.Icon);

            var model = new MainModel();
            // A new MainModel opens on the intro screen and starts the intro sound.
            Assert.Equal(ColourOf(Resources.intro), Pixel(model, 50, 50));
            Assert.True(Active("intro"));
        }

        [Fact]
        public void Enter_StartsLevelOneWithLevelMusic()
        {
            MainModel model = StartLevelOne();
            Assert.False(Active("intro"));
            // Assert.Single with a predicate requires exactly one of the tracks to be active.
            Assert.Single(Music, engine.IsSoundActive);
            Assert.Equal(ColourOf(Resources.robot), Pixel(model, 45, 85));
        }

        [Fact]
        public void Instructions_GoBackToTheIntroOnAKeyOrAtTheEnd()
        {
            var model = new MainModel();
            model.Instructions();
            // Black near the top of the instructions screen; any key then returns to the intro.
            Assert.Equal(Color.FromArgb(Color.Black.ToArgb()), Pixel(model, 50, 10));
            model.ProcessKeyDown(new KeyEventArgs(Keys.Space));
            Assert.Equal(ColourOf(Resources.intro), Pixel(model, 50, 50));

            model.Instructions();
            // After 170 frames the instructions image covers y 60 while y 40 is still black. After
            // 670 more, 840 in all, the intro and its music return.
            for (int i = 0; i < 170; i++)
            {
                model.Update();
            }
            Assert.Equal(ColourOf(Resources.Instructions), Pixel(model, 50, 60));
            Assert.Equal(Color.FromArgb(Color.Black.ToArgb()), Pixel(model, 50, 40));
            for (int i = 0; i < 670; i++)
            {
                model.Update();
            }
            Assert.Equal(ColourOf(Resources.intro), Pixel(model, 50, 50));
            Assert.True(Active("intro"));
        }

        [Fact]
        public void Death_RestartsTheLevelAndASecondOneBringsACommercial()
        {
            MainModel model = StartLevelOne();
            // Level 1 has spikes to the left, so walking left kills the robot, and a death sound
            // plays in place of the music.
            model.ProcessKeyDown(new KeyEventArgs(Keys.Left));
            Until(model, () => Active("died0", "died1"), 3);
            Assert.False(Active(Music));

            // The level has restarted once music plays again: the robot is back at its start
            // pixel.
            Until(model, () => Active(Music), 3);
            Assert.Equal(ColourOf(Resources.robot), Pixel(model, 45, 85));

            model.ProcessKeyDown(new KeyEventArgs(Keys.Left));
            Until(model, () => Active("commercial0", "commercial1"), 5);
            // Return during the commercial does not skip it. The commercial stays drawn and the
            // music stays silent.
            model.ProcessKeyDown(new KeyEventArgs(Keys.Return));
            Assert.Equal(ColourOf(Resources.commercial), Pixel(model, 50, 50));
            Assert.False(Active(Music));

            Until(model, () => Active(Music), 5);
            Assert.Equal(ColourOf(Resources.robot), Pixel(model, 45, 85));
        }

        [Fact]
        public void Exit_OfTheLastLevelBringsTheCredits()
        {
            MainModel model = StartLevelOne();
            // Allows up to 300 frames to cross both levels, and stops as soon as the ending sound
            // starts.
            for (int i = 0; i < 300 && !Active("ending"); i++)
            {
                // Holding the key repeats it, and each level starts with no key held.
                model.ProcessKeyDown(new KeyEventArgs(Keys.Right));
                model.Update();
            }
            Assert.True(Active("ending"));
            Assert.False(Active(Music));

            // Releasing the key and running another frame must not leave the credits for the
            // intro.
            model.ProcessKeyUp(new KeyEventArgs(Keys.Right));
            model.Update();
            Assert.True(Active("ending"));
            Assert.False(Active("intro"));
        }

        [Fact]
        public void Music_ChangesOnNAndWhenATrackEnds()
        {
            MainModel model = StartLevelOne();
            string first = Music.Single(engine.IsSoundActive);
            // N acts on key release. Presses repeat, up to 50, until the first track is no longer
            // playing.
            for (int i = 0; i < 50 && engine.IsSoundActive(first); i++)
            {
                model.ProcessKeyUp(new KeyEventArgs(Keys.N));
            }
            Assert.Single(Music, engine.IsSoundActive);
            Assert.False(engine.IsSoundActive(first));

            // Ends the current track by hand; one Update must then start a track again.
            engine.StopSound(Music.Single(engine.IsSoundActive));
            model.Update();
            Assert.Single(Music, engine.IsSoundActive);
        }

        [Fact]
        public void Levels_AreReadFromMapsFileAndCopiedDeeply()
        {
            List<Map> maps;
            using (var reader = new StreamReader("maps.nrwg"))
            {
                // Loads the shipped level list by XML deserialization into List<Map>.
                maps = (List<Map>)new XmlSerializer(typeof(List<Map>)).Deserialize(reader);
            }
            Assert.Equal(2, maps.Count);
            Assert.NotEqual(maps[0].Name, maps[1].Name);

            // Changing the player, a tile and an enemy on the copy must leave the original as it
            // was, so Copy cannot share those objects.
            Map copy = maps[0].Copy();
            copy.Player.X = 0;
            copy[1, 1].Type = TileTypes.Exit;
            copy.Enemies[0].X = 0;
            Assert.Equal(45, maps[0].Player.X);
            Assert.Equal(TileTypes.Empty, maps[0][1, 1].Type);
            Assert.NotEqual(0, maps[0].Enemies[0].X);
            Assert.Equal(maps[0].Name, copy.Name);

            // An empty Map has zero width and height, and copying it still works.
            Assert.Equal(0, new Map().Width + new Map().Height + new Map().Copy().Width);
        }
    }
}
