/*
 * Hosts the game in a window. On load it installs the sound engine, registers the music and
 * effects, creates MainModel and starts the frame timer. Each tick asks the model for a bitmap and
 * invalidates the form, and OnPaint stretches the latest bitmap over the whole client area. Key
 * events go to the model, which hands them to whichever screen is active. The timer starts only
 * after the model exists, so ticks never see a null model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using NinjaRobot.Properties;

namespace NinjaRobot
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Interval 16 ms gives roughly 60 updates per second, and each tick both advances and
        /// redraws the game.
        /// </summary>
        private System.Windows.Forms.Timer timer1;

        private IModel model;

        /// <summary>
        /// Latest frame from the model; stays null until the first tick, which is why OnPaint
        /// checks it.
        /// </summary>
        private Bitmap image;


        /// <summary>
        /// Grid dimensions used only by SetupTestMap.
        /// </summary>
        static int horizontalTileCount = 10;
        static int verticalTileCount = 10;

        private System.ComponentModel.IContainer components;
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 16;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(397, 353);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Ninja Robot Winning Gameshow - gamestudio.example";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.ResumeLayout(false);

        }

        

        /// <summary>
        /// Builds a 10×10 map in code. The outer ring is wall, with a 2×2 wall block at x 4–5, y
        /// 3–4, and tile (4,4) inside it becomes the exit. Tiles (7,9) and (8,9) on the bottom row
        /// turn into spikes. Two enemies start moving right at pixel centres (15,15) and (15,40),
        /// which are tiles (1,1) and (1,4) at 10 pixels per tile.
        /// </summary>
        public static Map SetupTestMap()
        {
            Tile[,] tilesArray = new Tile[horizontalTileCount, verticalTileCount];


            for (int y = 0; y < tilesArray.GetLength(1); y++)
            {
                for (int x = 0; x < tilesArray.GetLength(0); x++)
                {
                    tilesArray[x, y] = new Tile(x, y);
                    if (x == 0 || x == tilesArray.GetLength(0) - 1 || y == 0 || y == tilesArray.GetLength(1) - 1)
                    {
                        tilesArray[x, y].Type = TileTypes.Wall;
                    }
                    else if (x >= 4 && x <= 5 && y >= 3 && y <= 4)
                    {
                        tilesArray[x, y].Type = TileTypes.Wall;
                    }
                    // Runs after the wall checks, so the exit overrides the wall block at this
                    // cell.
                    if (x == 4 && y == 4)
                        tilesArray[x, y].Type = TileTypes.Exit;

                    // Also after the wall checks, so these bottom-row border cells end up as
                    // spikes rather than wall.
                    if (x == 7 || x == 8)
                    {
                        if (y >= tilesArray.GetLength(1) - 1)
                        {
                            tilesArray[x, y].Type = TileTypes.Spikes;
                        }
                    }
                }
            }

            Map map = new Map(tilesArray);
            map.AddEnemy(new TwoDirectionEnemy(15, 15, Directions.Right));
            map.AddEnemy(new TwoDirectionEnemy(15, 40, Directions.Right));

            return map;
        }

        public MainForm()
        {
            InitializeComponent();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            image = model.Update();
            // Invalidate queues a repaint, so OnPaint draws the frame Update just returned.
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (image != null)
            {
                // Nearest-neighbour keeps the small frame blocky when scaled, for example a
                // 100×100 frame stretched to a 397×353 client area.
                e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                e.Graphics.DrawImage(image, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
            }
        }

        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            model.ProcessKeyDown(e);
        }

        private void MainForm_KeyUp(object sender, KeyEventArgs e)
        {
            model.ProcessKeyUp(e);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Must come first, because every LoadSound and AddSoundToCategory below goes through
            // SoundEngine.Instance.
            SoundEngine.SetInstance(new BassSoundEngine.BassSoundEngine());
            Thread.Sleep(4000);
            Activate();
            SoundEngine.Instance.LoadSound(Constants.Intro, "Sound/Music/01 - Someplace in London.mp3");
            SoundEngine.Instance.LoadSound(Constants.Ending, "Sound/Music/07 - Cristina asleep.mp3");

            // Files whose names contain "level" form the random pool for level music, and each is
            // loaded under a generated category name.
            foreach (string file in Directory.GetFiles("Sound/Music", "*level*"))
            {
                SoundEngine.AddSoundToCategory(Constants.MusicCategory, file);
            }
            SoundEngine.Instance.LoadSound(Constants.Jump, "Sound/jump1.wav");
            SoundEngine.Instance.LoadSound(Constants.Gravity, "Sound/gravity2.wav");
            foreach (string file in Directory.GetFiles("Sound", "commercial*.wav"))
            {
                SoundEngine.AddSoundToCategory(Constants.CommercialCategory, file);
            }
            foreach (string file in Directory.GetFiles("Sound", "died*.wav"))
            {
                SoundEngine.AddSoundToCategory(Constants.DiedCategory, file);
            }
            
            // Created last, because the MainModel constructor enters the intro, which plays the
            // Intro sound loaded above.
            model = new MainModel();
            timer1.Start();
            
        }

        
    }
}
