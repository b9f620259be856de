/*
 * Runs one playable level and renders it. Each Update first checks whether an ending has finished,
 * then applies held keys to the player's velocity, moves the player and enemies, tests enemy
 * contact, and redraws the whole map onto one reused bitmap. Move resolves motion one axis at a
 * time: it shifts the mover's rectangle, tests the tiles under its four corners, and on a hit
 * snaps the mover flush against the tile and reports which side hit. Walls, spikes and the exit
 * all block; spikes and the exit also end the run, but only in calls made with updatePlayer set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NinjaRobot.Properties;

namespace NinjaRobot
{
    public class LevelModel : IModel
    {
        /// <summary>
        /// Image for each tile kind; the constructor fills it for all four TileTypes values, which
        /// GraphicsUpdate indexes directly.
        /// </summary>
        private Dictionary<TileTypes, Image> tileTypeToImage;
        private Map map;

        /// <summary>
        /// Sized to the whole map, Tile.Size pixels per cell; cleared, redrawn and returned every
        /// frame.
        /// </summary>
        private Bitmap renderSurface;
        /// <summary>
        /// Key state written by ProcessKey, true from key-down until key-up. The arrows steer the
        /// player and also gate SetGravity; jump is cleared once GameUpdate consumes it.
        /// </summary>
        private bool left, right, up, down, jump;

        /// <summary>
        /// Movement tuning. Ignoring whatever Player.Update itself changes, holding one arrow adds
        /// 0.285 before the move and multiplies by 0.818 after it, so speed settles where v = (v +
        /// 0.285) × 0.818, about 1.28, well below the 5 cap; speeds under 0.001 are zeroed.
        /// </summary>
        private float playerMaxSpeed = 5f, playerMinSpeed = 0.001f,
            playerSpeedIncrement = 0.285f, normalPlayerSpeedDegradation = 0.818f,
            gravityMagnitude = 0.5f, jumpMagnitude = 7;
        /// <summary>
        /// Set by TestTile or enemy contact; once either is true, GameUpdate stops moving anything
        /// and only counts frames.
        /// </summary>
        private bool playerIsDead, playerAtExit;

        public bool GameLost { get; private set; }
        public bool GameWon { get; private set; }

        /// <summary>
        /// Frames spent in the ending state; 0 marks the first such frame, when the death sound
        /// starts.
        /// </summary>
        private int gameOverCount;

        /// <summary>
        /// Blocks a second jump; in this class only SetGravity and ForceGravity clear it.
        /// </summary>
        private bool isJumping;

        MainModel model;
        /// <summary>
        /// Name returned when the death sound started, polled by Update; null until the player
        /// dies.
        /// </summary>
        string deathSoundName;

        public LevelModel(Map map, MainModel model)
        {
            this.model = model;
            this.map = map;

            renderSurface = new Bitmap(Tile.Size * map.Width,
                Tile.Size * map.Height);

            // ForceGravity reads map.Player, so map must be assigned first; it rebuilds the
            // player's gravity vector from its starting GravityDirection.
            map.Player.SetModel(this);
            ForceGravity(map.Player.GravityDirection);

            tileTypeToImage = new Dictionary<TileTypes, Image>();
            tileTypeToImage.Add(TileTypes.Empty, Resources.background3);
            tileTypeToImage.Add(TileTypes.Wall, Resources.wall2);
            tileTypeToImage.Add(TileTypes.Spikes, Resources.spikes6);
            tileTypeToImage.Add(TileTypes.Exit, Resources.exit2);
        }

        public Bitmap Update()
        {
            // This check runs before GameUpdate, so after a death on frame N, frame N+1 sees a
            // count of 0 while its GameUpdate starts the sound and makes the count 1; only from
            // frame N+2 can this pass, once SoundEngine reports the sound inactive.
            if(gameOverCount > 0 && !SoundEngine.Instance.IsSoundActive(deathSoundName))
            {
                if (playerIsDead)
                    GameLost = true;
                if (playerAtExit)
                    GameWon = true;
            }
            GameUpdate();
            return GraphicsUpdate();
        }

        private Bitmap GraphicsUpdate()
        {
            Graphics g = Graphics.FromImage(renderSurface);
            g.Clear(Color.Black);

            // Draw tiles
            foreach (Tile t in map)
            {
                // Grid cells become pixels: cell (3, 2) is drawn at (3 × Tile.Size, 2 ×
                // Tile.Size), scaled to one tile.
                g.DrawImage(tileTypeToImage[t.Type], t.X * Tile.Size,
                    t.Y * Tile.Size, Tile.Size, Tile.Size);
            }

            foreach (var en in map.Enemies)
            {
                g.DrawImage(en.Image, en.Rect);
            }

            // Draw the player
            if (playerIsDead)
                g.DrawImage(Resources.robot_dead,
                    Rectangle.Truncate(map.Player.Rect));
            else
                g.DrawImage(Resources.robot, Rectangle.Truncate(map.Player.Rect));
            g.Dispose();

            return renderSurface;
        }

        private void GameUpdate()
        {
            // Input, movement and enemy contact run only while the player is alive and not at the
            // exit; afterwards only the else branch runs.
            if (!playerIsDead && !playerAtExit)
            {
                // Add movement
                if (left)
                    map.Player.VelocityX = Math.Max(-playerMaxSpeed,
                        map.Player.VelocityX - playerSpeedIncrement);
                // Each held arrow shifts velocity by 0.285 and clamps to ±5, so opposite arrows
                // cancel, and an arrow held in the direction of a 7-speed jump pulls it back to 5.
                if (right)
                    map.Player.VelocityX = Math.Min(playerMaxSpeed,
                        map.Player.VelocityX + playerSpeedIncrement);
                if (up)
                    map.Player.VelocityY = Math.Max(-playerMaxSpeed,
                        map.Player.VelocityY - playerSpeedIncrement);
                if (down)
                    map.Player.VelocityY = Math.Min(playerMaxSpeed,
                        map.Player.VelocityY + playerSpeedIncrement);

                if(jump)
                {
                    // Cleared before use, so each key-down event gives one jump attempt;
                    // SetJumpVelocity still refuses while isJumping is set.
                    jump = false;
                    SetJumpVelocity();
                }

                // Move the player
                map.Player.Update();

                // Add normal degradation to the player speed
                map.Player.VelocityX *= normalPlayerSpeedDegradation;
                // Both axes decay by the same factor, including the gravity axis: a jump speed of
                // 7 is about 5.73 after one frame.
                map.Player.VelocityY *= normalPlayerSpeedDegradation;

                // Reduce the player velocity to zero
                if (Math.Abs(map.Player.VelocityX) < playerMinSpeed)
                    map.Player.VelocityX = 0;
                if (Math.Abs(map.Player.VelocityY) < playerMinSpeed)
                    map.Player.VelocityY = 0;

                // Enemies move after the player, so the contact test below compares both new
                // positions.
                map.Enemies.ForEach(x=> x.Update(this));

                var playerRect = map.Player.Rect;

                // Touching any enemy sets playerIsDead; the ending branch takes over on the next
                // frame.
                foreach(var enemy in map.Enemies)
                {
                    if(enemy.Rect.IntersectsWith(playerRect))
                    {
                        playerIsDead = true;
                    }
                }
            }
            else
            {
                // Runs once, on the first ending frame after a death: pauses level music if a
                // MainModel was supplied and starts a died-category sound. Reaching the exit plays
                // nothing here.
                if(gameOverCount == 0 && playerIsDead)
                {
                    if (this.model != null)
                        this.model.PauseLevelMusic();
                    deathSoundName = SoundEngine.PlayCategorySound(Constants.DiedCategory);
                }
                gameOverCount++;
            }
        }

        private void SetJumpVelocity()
        {
            // Ignored while isJumping. A jump points away from gravity and replaces, rather than
            // adds to, the velocity on gravity's axis only: with gravity Down, VelocityY becomes
            // -7, toward smaller y, which is up the screen in GDI+ coordinates.
            if(!isJumping)
            {
                SoundEngine.Instance.PlaySound(Constants.Jump);
                switch (map.Player.GravityDirection)
                {
                    case Directions.Up:
                        map.Player.VelocityY = +jumpMagnitude;
                        break;
                    case Directions.Down:
                        map.Player.VelocityY = -jumpMagnitude;
                        break;
                    case Directions.Left:
                        map.Player.VelocityX = +jumpMagnitude;
                        break;
                    case Directions.Right:
                        map.Player.VelocityX = -jumpMagnitude;
                        break;
                    default:
                        throw new ArgumentException(string.Format(
                            "Unexpected direction '{0}'", map.Player.GravityDirection));
                }

                isJumping = true;
            }
        }

        /// <summary>
        /// Moves horizontally first, then vertically, each axis tested against tiles separately.
        /// The result favours a hit across gravity: with gravity Up or Down, a horizontal hit is
        /// returned if there is one, with Left or Right a vertical one; otherwise whichever axis
        /// hit, or None. Example: gravity Down, hitting a right wall and the floor together returns
        /// Right.
        /// </summary>
        public Directions Move(IMovable mover, PointF direction, bool updatePlayer)
        {
            Directions directionX = MoveHorizontal(mover, direction, updatePlayer);
            Directions directionY = MoveVertical(mover, direction, updatePlayer);

            // The preference follows the player's gravity even when the mover is an enemy.
            if (map.Player.GravityDirection == Directions.Left ||
                map.Player.GravityDirection == Directions.Right)
            {
                if (directionY != Directions.None)
                    return directionY;
            }

            if (map.Player.GravityDirection == Directions.Up ||
                map.Player.GravityDirection == Directions.Down)
            {
                if (directionX != Directions.None)
                    return directionX;
            }

            if (directionX == Directions.None)
                return directionY;

            return directionX;
        }

        /// <summary>
        /// Applies the full vertical step, or stops flush at a blocking tile; a zero step returns
        /// None and leaves Y unchanged.
        /// </summary>
        private Directions MoveVertical(IMovable mover, PointF direction, bool updatePlayer)
        {
            if (direction.Y == 0)
                return Directions.None;

            // get the edges of the mover, after move in the y direction
            var moverRect = mover.Rect;
            moverRect.Offset(0, direction.Y);
            float d = direction.Y;
            Directions vDirection = GetVerticalMovement(moverRect, ref d, updatePlayer);

            // If a collision has occurred, checking which part
            if (vDirection != Directions.None)
            {
                // d is the signed gap from the shifted rectangle back to the tile face. Example:
                // bottom at 95, step +10 gives a shifted bottom of 105; a tile top at 100 makes d
                // = -5, so Y grows by 5 and the bottom rests at 100.
                mover.Y += d + direction.Y;
            }
            else
            {
                mover.Y += direction.Y;
            }

            return vDirection;
        }

        private Directions MoveHorizontal(IMovable mover, PointF direction, bool updatePlayer)
        {
            if (direction.X == 0)
                return Directions.None;

            // get the edges of the mover, after move in the x direction
            var moverRect = mover.Rect;
            moverRect.Offset(direction.X, 0);
            float d = direction.X;
            Directions hDirection = GetHorizontalMovement(moverRect, ref d, updatePlayer);

            // If a collision has occurred, checking which part
            if (hDirection != Directions.None)
            {
                mover.X += d + direction.X;
            }
            else
            {
                mover.X += direction.X;
            }

            return hDirection;
        }

        /// <summary>
        /// Looks for a collision with tiles and a rectangle moving in a vertical direction
        /// </summary>
        /// <param name="moverRect">The rectangle being moved</param>
        /// <param name="delta">The delta used to slide the move rectangle to a new postion against
        /// the tile</param>
        /// <returns>Which part of the rectangle causes a collision</returns>
        private Directions GetVerticalMovement(RectangleF moverRect, ref float delta, bool updatePlayer)
        {
            // Corners are tested top-left, bottom-left, bottom-right, top-right, and each hit
            // overwrites delta and direction, so the last hit wins: if only top-left and
            // bottom-left hit, the result is Down with the bottom-left tile's delta.
            Directions direction = Directions.None;

            var tile = GetTileByPoint(moverRect.Left, moverRect.Top);
            if (TestTile(tile, moverRect, updatePlayer))
            {
                delta = tile.Rect.Bottom - moverRect.Top;
                direction = Directions.Up;
            }

            tile = GetTileByPoint(moverRect.Left, moverRect.Bottom);
            if (TestTile(tile, moverRect, updatePlayer))
            {
                delta = tile.Rect.Top - moverRect.Bottom;
                direction = Directions.Down;
            }

            tile = GetTileByPoint(moverRect.Right, moverRect.Bottom);
            if (TestTile(tile, moverRect, updatePlayer))
            {
                delta = tile.Rect.Top - moverRect.Bottom;
                direction = Directions.Down;
            }

            tile = GetTileByPoint(moverRect.Right, moverRect.Top);
            if (TestTile(tile, moverRect, updatePlayer))
            {
                delta = tile.Rect.Bottom - moverRect.Top;
                direction = Directions.Up;
            }

            return direction;
        }

        /// <summary>
        /// Looks for a collision with tiles and a rectangle moving in a horizontal direction
        /// </summary>
        /// <param name="moverRect">The rectangle being moved</param>
        /// <param name="delta">The delta used to slide the move rectangle to a new postion against
        /// the tile</param>
        /// <returns>Which part of the rectangle causes a collision</returns>
        private Directions GetHorizontalMovement(RectangleF moverRect, ref float delta, bool updatePlayer)
        {
            // Same corner order as the vertical test, but delta aligns left or right edges, so
            // right-side hits, tested last, override left-side ones.
            Directions direction = Directions.None;
            
            var tile = GetTileByPoint(moverRect.Left, moverRect.Top);
            if (TestTile(tile, moverRect, updatePlayer))
            {
                delta = tile.Rect.Right - moverRect.Left;
                direction = Directions.Left;
            }

            tile = GetTileByPoint(moverRect.Left, moverRect.Bottom);
            if (TestTile(tile, moverRect, updatePlayer))
            {
                delta = tile.Rect.Right - moverRect.Left;
                direction = Directions.Left;
            }

            tile = GetTileByPoint(moverRect.Right, moverRect.Bottom);
            if (TestTile(tile, moverRect, updatePlayer))
            {
                delta = tile.Rect.Left - moverRect.Right;
                direction = Directions.Right;
            }

            tile = GetTileByPoint(moverRect.Right, moverRect.Top);
            if (TestTile(tile, moverRect, updatePlayer))
            {
                delta = tile.Rect.Left - moverRect.Right;
                direction = Directions.Right;
            }

            return direction;
        }

        /// <summary>
        /// Tests whether a rectangle intesects a tile
        /// </summary>
        /// <param name="testTile">The tile being tested</param>
        /// <param name="moverRect">The rectangle being tested</param>
        /// <returns>True if they intersect</returns>
        private bool TestTile(Tile testTile, RectangleF moverRect, bool updatePlayer)
        {
            // RectangleF.IntersectsWith needs a true overlap, so a mover resting flush against a
            // tile does not collide with it again. Empty tiles never block.
            if (moverRect.IntersectsWith(testTile.Rect))
            {
                // Spikes and the exit block every mover, but only moves made with updatePlayer set
                // change the level's outcome.
                if (testTile.Type == TileTypes.Spikes)
                {
                    if (updatePlayer)
                        playerIsDead = true;
                    return true;
                }
                if (testTile.Type == TileTypes.Wall)
                {
                    return true;
                }
                if (testTile.Type == TileTypes.Exit)
                {
                    if (updatePlayer)
                        playerAtExit = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the Tile by location in the map.
        /// </summary>
        /// <param name="x">X location of the point</param>
        /// <param name="y">Y location of the point</param>
        /// <returns>The tile, or null if the point is outside the map</returns>
        public Tile GetTileByPoint(float x, float y)
        {
            // Casting to int truncates toward zero, so coordinates between -Tile.Size and 0 still
            // land in column or row 0 instead of outside the map.
            var mapLoc = new Point((int)(x / Tile.Size), (int)(y / Tile.Size));
            if (mapLoc.X >= 0 && mapLoc.X < map.Width &&
                mapLoc.Y >= 0 && mapLoc.Y < map.Height)
            {
                return map[mapLoc.X, mapLoc.Y];
            }
            return null;
        }

        /// <summary>
        /// Switches gravity only when the requested direction's arrow is also held and the vector
        /// actually changes; then the direction, vector and sound update together. isJumping is
        /// cleared on every call, even one that changes nothing.
        /// </summary>
        public void SetGravity(Directions direction)
        {
            isJumping = false;

            PointF newGravity = PointF.Empty;

            switch (direction)
            {
                case Directions.Up:
                    if (up)
                        newGravity = new PointF(0, -gravityMagnitude);
                    break;
                case Directions.Down:
                    if (down)
                        newGravity = new PointF(0, gravityMagnitude);
                    break;
                case Directions.Left:
                    if (left)
                        newGravity = new PointF(-gravityMagnitude, 0);
                    break;
                case Directions.Right:
                    if (right)
                        newGravity = new PointF(gravityMagnitude, 0);
                    break;
                default:
                    throw new ArgumentException(string.Format(
                        "Unexpected direction '{0}'", direction));
            }

            // Example: SetGravity(Left) while left is up leaves newGravity empty, so gravity and
            // sound stay untouched.
            if(map.Player.Gravity != newGravity && newGravity != PointF.Empty)
            {
                map.Player.GravityDirection = direction;
                map.Player.Gravity = newGravity;
                SoundEngine.Instance.PlaySound(Constants.Gravity);
            }
        }

        /// <summary>
        /// Builds the vector without a key check or sound and leaves GravityDirection as it is, so
        /// the two agree only if the caller passes the current direction, as the constructor does.
        /// </summary>
        public void ForceGravity(Directions direction)
        {
            isJumping = false;
            PointF newGravity;
            switch (direction)
            {
                case Directions.Up:
                    newGravity = new PointF(0, -gravityMagnitude);
                    break;
                case Directions.Down:
                    newGravity = new PointF(0, gravityMagnitude);
                    break;
                case Directions.Left:
                    newGravity = new PointF(-gravityMagnitude, 0);
                    break;
                case Directions.Right:
                    newGravity = new PointF(gravityMagnitude, 0);
                    break;
                default:
                    throw new ArgumentException(string.Format(
                        "Unexpected direction '{0}'", direction));
            }

            map.Player.Gravity = newGravity;
        }

        public void ProcessKeyDown(KeyEventArgs e)
        {
            ProcessKey(e, true);
        }

        public void ProcessKeyUp(KeyEventArgs e)
        {
            ProcessKey(e, false);
        }

        /// <summary>
        /// Key-down passes true and key-up false; only the four arrows and Ctrl are tracked, and
        /// other keys fall through.
        /// </summary>
        private void ProcessKey(KeyEventArgs e, bool value)
        {
            switch (e.KeyCode)
            {
                case Keys.Left:
                    left = value;
                    break;
                case Keys.Right:
                    right = value;
                    break;
                case Keys.Up:
                    up = value;
                    break;
                case Keys.Down:
                    down = value;
                    break;
                case Keys.ControlKey:
                    jump = value;
                    break;
            }
        }

        /// <summary>
        /// A loss is checked first, so if both flags were set, the commercial screen comes before
        /// the next level.
        /// </summary>
        public void CheckState()
        {
            if(GameLost)
            {
                model.Commercial();
            }
            else if(GameWon)
            {
                model.NextLevel();
            }
        }
    }
}
