/*
 * Enemy that patrols one axis, moving one pixel per update through LevelModel.Move. It reverses
 * when Move returns the direction it was travelling. The location is stored as a centre point, and
 * Rect builds a 10-pixel box around it. Copy keeps position and heading, so each level attempt
 * starts the enemy afresh.
 */
using System.Drawing;
using System.Xml.Serialization;
using NinjaRobot.Properties;

namespace NinjaRobot
{
    public class TwoDirectionEnemy : IEnemy, IMovable
    {
        public Directions Direction { get; set; }
        private PointF location;

        private int size = 10;
        private int halfSize = 5;


        #region Public Properties

        public RectangleF Rect
        {
            get
            {
                // Coordinates are truncated before centring, so a centre X of 15.7 gives a rect
                // from 10 to 20.
                return new RectangleF((int)location.X - halfSize, (int)location.Y - halfSize, size, size);
            }
        }

        public float X
        {
            get
            {
                return location.X;
            }
            set
            {
                location.X = value;
            }
        }

        public float Y
        {
            get
            {
                return location.Y;
            }
            set
            {
                location.Y = value;
            }
        }

        public Image Image
        {
            get
            {
                return Resources.enemy1;
            }
        }
        #endregion
        /// <summary>
        /// Parameterless constructor for XmlSerializer.
        /// </summary>
        public TwoDirectionEnemy()
        {
        }
        

        public TwoDirectionEnemy(float x, float y, Directions initialDirection)
        {
            location = new PointF(x, y);
            Direction = initialDirection;
        }

        public void Update(LevelModel model)
        {
            // The four checks are separate ifs in a fixed order. When Right is blocked, Direction
            // becomes Left and the Left branch moves one pixel back in the same call; the same
            // happens when Up turns to Down. A reversal from Left to Right or Down to Up waits
            // until the next update.
            if (Direction == Directions.Right)
            {
                Directions blockedDirection = model.Move(this, new PointF(1, 0), false);
                if (blockedDirection == Directions.Right)
                {
                    Direction = Directions.Left;
                }
            }
            if (Direction == Directions.Left)
            {
                Directions blockedDirection = model.Move(this, new PointF(-1, 0), false);
                if (blockedDirection == Directions.Left)
                {
                    Direction = Directions.Right;
                }
            }
            if (Direction == Directions.Up)
            {
                Directions blockedDirection = model.Move(this, new PointF(0, -1), false);
                if (blockedDirection == Directions.Up)
                {
                    Direction = Directions.Down;
                }
            }
            if (Direction == Directions.Down)
            {
                Directions blockedDirection = model.Move(this, new PointF(0, 1), false);
                if (blockedDirection == Directions.Down)
                {
                    Direction = Directions.Up;
                }
            }

        }

        public TwoDirectionEnemy Copy()
        {
            return new TwoDirectionEnemy(X, Y, Direction);
        }

    }
}
