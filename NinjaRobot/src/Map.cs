/*
 * Holds one level: a tile grid, the enemies, the player and a name. The private grid can be set
 * directly or rebuilt from the public Tiles list, which is what XmlSerializer reads and writes.
 * Every access to TilesArray calls CheckTilesArray, which lays the list out into an array once the
 * list has entries. Copy builds an independent map from the grid for each level attempt.
 */
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

namespace NinjaRobot
{
    public class Map 
    {
        private Tile[,] tilesArray;
        private List<Tile> tileList;
        private List<TwoDirectionEnemy> enemies;
        /// <summary>
        /// The getter lazily builds the grid from tileList; the setter leaves tileList untouched.
        /// </summary>
        private Tile[,] TilesArray
        {
            get
            {
                CheckTilesArray();
                return tilesArray;
            }
            set { tilesArray = value; }
        }

        public Player Player { get; set; }

        public string Name { get; set; }
        public int Round { get; set; }

        public List<Tile> Tiles
        {
            get
            {
                // Built once from the grid and then cached. It holds the same Tile objects, so
                // type changes on a tile show up through both views.
                if (tileList == null)
                {
                    tileList = new List<Tile>();
                    if (TilesArray != null)
                    {
                        foreach (Tile tile in TilesArray)
                        {
                            tileList.Add(tile);
                        }
                    }
                }
                return tileList;
            }
            set { tileList = value; }
        }

        public Tile this[int x, int y]
        {
            get { return TilesArray[x, y]; }
        }

        public List<TwoDirectionEnemy> Enemies
        {
            get { return enemies; }
        }


        public int Width
        {
            get
            {
                if (TilesArray != null)
                {
                    return TilesArray.GetLength(0);
                }
                return 0;
            }
            // The empty setter makes Width a read/write property for XmlSerializer. Any value read
            // back is discarded, and the size always comes from the grid.
            set { }
        }

        public int Height
        {
            get
            {
                if (TilesArray != null)
                {
                    return TilesArray.GetLength(1);
                }
                return 0;
            }
            set { }
        }

        #region Constructors
        public Map()
        {
            enemies = new List<TwoDirectionEnemy>();
            Player = new Player();
        }

        public Map(Tile[,] map) : this()
        {
            TilesArray = map;
        }
        #endregion

        #region Private Methods

        private void CheckTilesArray()
        {
            // Runs only while the grid is missing and the list has entries. Tiles with maximum X 9
            // and Y 9 give a 10×10 array, and positions absent from the list stay null.
            if (tilesArray == null && tileList != null && tileList.Count > 0)
            {
                tilesArray = new Tile[Max(tileList, tile => tile.X) + 1, Max(tileList, tile => tile.Y) + 1];
                tileList.ForEach(t => tilesArray[t.X, t.Y] = t);
            }
        }

        private int Max(IEnumerable<Tile> collection, MaxDelegate del)
        {
            // Starts at MinValue; never called on an empty list because CheckTilesArray tests
            // Count first.
            int max = Int32.MinValue;
            int val;
            foreach (Tile t in collection)
            {
                val = del(t);
                if (val > max)
                {
                    max = val;
                }
            }
            return max;
        }

        #endregion

        public void AddEnemy(TwoDirectionEnemy enemy)
        {
            enemies.Add(enemy);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return TilesArray.GetEnumerator();
        }

        public Map Copy()
        {   
            // Every grid cell must hold a tile, because each one is copied with Tile.Copy.
            Tile[,] copy = new Tile[Width, Height];

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    copy[x, y] = TilesArray[x, y].Copy();
                }
            }
            Map mapCopy = new Map(copy);
            enemies.ForEach(x => mapCopy.AddEnemy(x.Copy()));
            // Player.Copy keeps the same LevelModel reference as the original player.
            mapCopy.Player = Player.Copy();
            mapCopy.Name = Name;
            return mapCopy;
        }
    }
}
