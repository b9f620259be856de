/*
 * Player body moved by the level. Each Update adds the gravity vector to velocity and asks
 * LevelModel.Move to shift the player by it. When Move returns a direction, that becomes the new
 * gravity direction through SetGravity, and velocity on that axis is zeroed. SetModel must run
 * before Update.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NinjaRobot
{
    public class Player : IMovable
    {
        private LevelModel model;


        #region Public Properties

        public float X { get; set; }

        public float Y { get; set; }

        public PointF Gravity { get; set; }

        public float VelocityX { get; set; }
        public float VelocityY { get; set; }

        private int HalfSize { get; set; }
        private int Size { get; set; }

        /// <summary>
        /// X and Y are the centre, so with Size 10 a player at X 20 spans 15 to 25.
        /// </summary>
        public RectangleF Rect
        {
            get
            {
                return new RectangleF(X - HalfSize, Y - HalfSize, Size, Size);
            }
        }

        public Directions GravityDirection { get; set; }

        #endregion

        public Player()
        {
            Size = 10;
            HalfSize = Size / 2;
        }

        public Player(LevelModel model)
            : this()
        {
            SetModel(model);
        }

        public void SetModel(LevelModel model)
        {
            this.model = model;
        }

        public void Update()
        {
            VelocityX += Gravity.X;
            VelocityY += Gravity.Y;
            Directions direction = model.Move(this, new PointF(VelocityX, VelocityY), true);
            if (direction == Directions.Left || direction == Directions.Right)
            {
                model.SetGravity(direction);
                // Only the axis of the returned direction is zeroed, so motion along the other
                // axis continues.
                VelocityX = 0;

            }
            else if (direction == Directions.Down || direction == Directions.Up)
            {
                model.SetGravity(direction);
                VelocityY = 0;
            }
        }

        private RectangleF GetPotentialRect(PointF direction)
        {
            return new RectangleF(X - HalfSize + direction.X, Y - HalfSize + direction.Y, Size, Size);
        }

        /// <summary>
        /// Inverse of GetPotentialRect: converts a top-left corner back to the centre.
        /// </summary>
        internal void SetLocation(RectangleF potentialRect)
        {
            X = potentialRect.X + HalfSize;
            Y = potentialRect.Y + HalfSize;
        }



        public Player Copy()
        {
            Player player = new Player();
            // The copy shares the same LevelModel as the original.
            player.SetModel(model);
            player.X = X;
            player.Y = Y;
            player.VelocityX = VelocityX;
            player.VelocityY = VelocityY;
            player.Gravity = Gravity;
            player.GravityDirection = GravityDirection;
            return player;
        }
    }
}
