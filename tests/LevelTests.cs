/*
 * Plays single levels built from MainForm.SetupTestMap, without the intro or sound. Each test sets
 * the robot's position and gravity directly, runs a set number of frames, then reads both the map
 * objects and the drawn frame. Level installs a NullSoundEngine and keeps the map in a field.
 * Tests then inspect the same Player and Enemies objects that the LevelModel moves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NinjaRobot.Properties;
using SoundEngine;
using Xunit;

namespace NinjaRobot.Tests
{
    /// <summary>
    /// A level played on MainForm.SetupTestMap: a wall border, a block at (4..5, 3..4) whose cell
    /// (4,4) is the exit, spikes at (7,9) and (8,9), and enemies starting at (15,15) and (15,40).
    /// </summary>
    public class LevelTests
    {
        /// <summary>
        /// Replaced each time a test builds a new level.
        /// </summary>
        private Map map;

        private LevelModel Level(float x, float y, Directions gravity)
        {
            SoundEngine.SetInstance(new NullSoundEngine());
            map = MainForm.SetupTestMap();
            map.Player.X = x;
            map.Player.Y = y;
            map.Player.GravityDirection = gravity;
            // The robot's position and gravity are set on the map before the LevelModel is built
            // from it.
            return new LevelModel(map, null);
        }

        private static Bitmap Frames(LevelModel level, int count)
        {
            Bitmap frame = null;
            for (int i = 0; i < count; i++)
            {
                // Returns only the last frame, and null when count is 0.
                frame = level.Update();
            }
            return frame;
        }

        private static void AssertColour(Bitmap expected, Bitmap frame, int x, int y)
        {
            // Compares raw ARGB values with the resource's top-left pixel.
            Assert.Equal(expected.GetPixel(0, 0).ToArgb(), frame.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void Frame_DrawsTilesEnemiesAndRobot()
        {
            Bitmap frame = Frames(Level(25, 85, Directions.Down), 1);

            // Tiles are 10 px. Exit cell (4,4) covers 40..49 on both axes, wall (5,3) holds
            // (55,35), and spike (7,9) holds (75,95).
            AssertColour(Resources.wall2, frame, 0, 0);
            AssertColour(Resources.wall2, frame, 55, 35);
            AssertColour(Resources.exit2, frame, 45, 45);
            AssertColour(Resources.spikes6, frame, 75, 95);
            AssertColour(Resources.background3, frame, 25, 25);
            AssertColour(Resources.enemy1, frame, 16, 15);
            AssertColour(Resources.robot, frame, 25, 85);
        }

        [Fact]
        public void Arrows_MoveTheRobotAndEnemiesTurnAtWalls()
        {
            LevelModel level = Level(25, 85, Directions.Down);
            level.ProcessKeyDown(new KeyEventArgs(Keys.Right));
            Frames(level, 5);
            // From X 25, five frames with Right held must move the robot more than 1 px.
            Assert.True(map.Player.X > 26);

            Frames(level, 25);
            // The enemy that starts at (15,40) has met a wall within 30 frames and now heads left.
            Assert.Equal(Directions.Left, map.Enemies[1].Direction);
            Assert.True(map.Enemies[1].X < 35);
        }

        [Fact]
        public void Wall_TurnsGravityOnlyWithItsArrowHeld()
        {
            LevelModel level = Level(25, 85, Directions.Down);
            level.ProcessKeyDown(new KeyEventArgs(Keys.Left));
            Frames(level, 30);
            // Pushing into the left wall with Left held turns gravity to point left, at strength
            // 0.5.
            Assert.Equal(new PointF(-0.5f, 0), map.Player.Gravity);

            level = Level(25, 85, Directions.Down);
            // The same wall is reached by speed alone, with no arrow held; the robot touches it,
            // but gravity stays down.
            map.Player.VelocityX = -5;
            Frames(level, 30);
            Assert.True(map.Player.X < 16);
            Assert.Equal(new PointF(0, 0.5f), map.Player.Gravity);

            level = Level(16, 60, Directions.Down);
            map.Player.VelocityX = -2;
            Frames(level, 1);
            // Ctrl is pressed after one frame of moving against the wall.
            level.ProcessKeyDown(new KeyEventArgs(Keys.ControlKey));
            Frames(level, 1);
            Assert.True(map.Player.Y < 55); // jumps away from the floor, not from the side wall
            Assert.True(map.Player.X < 16);
        }

        [Fact]
        public void Ctrl_JumpsOnceForEachPress()
        {
            LevelModel level = Level(25, 85, Directions.Down);
            level.ProcessKeyDown(new KeyEventArgs(Keys.ControlKey));
            Frames(level, 1);
            // One frame after the press, the jump has lifted the robot more than 5 px above 85.
            Assert.True(map.Player.Y < 80);

            // Sixty frames later it has landed back at 85.
            Frames(level, 60);
            Assert.True(Math.Abs(map.Player.Y - 85) < 0.01);

            // Holding Ctrl does not jump again; the key must be released and pressed anew.
            level.ProcessKeyUp(new KeyEventArgs(Keys.ControlKey));
            level.ProcessKeyDown(new KeyEventArgs(Keys.ControlKey));
            Frames(level, 1);
            Assert.True(map.Player.Y < 80);
        }

        [Fact]
        public void SpikesAndEnemies_KillTheRobot()
        {
            LevelModel level = Level(75, 85, Directions.Down);
            // The spikes fill x 70..89 at y 90..99. From (75,85), gravity drops the robot onto
            // them within 3 frames, and the dead robot is drawn.
            Bitmap frame = Frames(level, 3);
            Assert.True(level.GameLost);
            Assert.False(level.GameWon);
            AssertColour(Resources.robot_dead, frame, 75, 85);

            // Gravity to the left carries the robot toward the enemy that starts at (15,40).
            level = Level(25, 40, Directions.Left);
            Frames(level, 4);
            Assert.True(level.GameLost);
        }

        [Fact]
        public void Exit_WinsTheLevel()
        {
            // With gravity up, the robot rises from y 55 into exit cell (4,4), which spans y
            // 40..49.
            LevelModel level = Level(45, 55, Directions.Up);
            Frames(level, 3);
            Assert.True(level.GameWon);
            Assert.False(level.GameLost);
        }

        [Fact]
        public void Gravity_RefusesNone()
        {
            LevelModel level = Level(25, 85, Directions.Down);
            // None is refused by both gravity setters and when a level is built with it.
            Assert.Throws<ArgumentException>(() => level.ForceGravity(Directions.None));
            Assert.Throws<ArgumentException>(() => level.SetGravity(Directions.None));
            Assert.Throws<ArgumentException>(() => Level(25, 85, Directions.None));
        }
    }
}
