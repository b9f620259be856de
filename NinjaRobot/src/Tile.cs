/*
 * One grid cell: a type plus cached pixel geometry at 10 pixels per cell. Setting X or Y
 * recomputes the edges, corners and Rect. Those cached members are XmlIgnore, so on
 * deserialization the X and Y setters rebuild them.
 */
using System.Drawing;
using System.Xml.Serialization;
using System;
namespace NinjaRobot
{
    public class Tile
    {
        private int x;
        private int y;

        public static int Size { get { return 10; } }
        public int X
        {
            get { return x; }
            set
            {
                x = value;
                // For X = 3, Left is 30 and Right is 40.
                Left = x * Size;
                Right = x * Size + Size;
                // Corners use whatever Top and Bottom hold at the time; the constructor sets Y
                // after X, so both axes end up correct.
                TopLeft = new Point(Left, Top);
                BottomLeft = new Point(Left, Bottom);
                BottomRight = new Point(Right, Bottom);
                TopRight = new Point(Right, Top);

                Rect = new RectangleF(Left, Top, Size, Size);
            }
        }

        public int Y
        {
            get { return y; }
            set
            {
                y = value;
                Top = y * Size;
                Bottom = y * Size + Size;
                TopLeft = new Point(Left, Top);
                BottomLeft = new Point(Left, Bottom);
                BottomRight = new Point(Right, Bottom);
                TopRight = new Point(Right, Top);
                Rect = new RectangleF(Left, Top, Size, Size);
            }
        }

        public TileTypes Type { get; set; }

        #region Private Properties
        [XmlIgnore]
        public Point TopLeft { get; private set; }

        [XmlIgnore]
        public Point BottomLeft { get; private set; }

        [XmlIgnore]
        public Point BottomRight { get; private set; }

        [XmlIgnore]
        public Point TopRight { get; private set; }

        [XmlIgnore]
        public int Left { get; private set; }

        [XmlIgnore]
        public int Top { get; private set; }

        [XmlIgnore]
        public int Right { get; private set; }

        [XmlIgnore]
        public int Bottom { get; private set; }

        [XmlIgnore]
        public RectangleF Rect { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Parameterless constructor for XmlSerializer, which then sets X, Y and Type through the
        /// properties.
        /// </summary>
        public Tile()
        {
        }

        public Tile(int x, int y)
        {
            X = x;
            Y = y;
        }
        #endregion

        public Tile Copy()
        {
            // Going through the constructor recomputes the geometry rather than copying the cached
            // values.
            return new Tile(X, Y){Type = Type};
        }
    }
}
