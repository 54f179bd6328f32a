/*
 * Runs a single-window cave exploration game on a grid of cells spread over several levels,
 * keeping all game state in fields of one form. Loading builds a random cave and rebuilds it until
 * the entrance connects to the bottom level. It then places the dragon's lair and the wizard and
 * writes an in-progress marker to the score file. Each player action updates position or
 * inventory, then calls Housekeeping for the turn's random events and end checks, then
 * RefreshScreen to repaint and re-enable buttons from the current cell. ReportOutcome ends the
 * game by swapping the options panel for the outcome panel, and later handlers test that panel's
 * visibility before acting.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Cave
{
	public partial class FormMain : Form
	{
		private static string version = "Cave# v1.1";
		/// <summary>
		/// Grid dimensions: cells per row, rows, and levels. Levels are indexed from 0 at the
		/// surface entrance down to levSize - 1 at the dragon's lair.
		/// </summary>
		private static int xSize = 5;
		private static int ySize = 5;
		private static int levSize = 4;
		/// <summary>
		/// Highest valid indices. Static initializers run in textual order, so these must stay
		/// below the sizes they derive from.
		/// </summary>
		private static int nx = xSize - 1;
		private static int ny = ySize - 1;
		private static int nlev = levSize - 1;
		/// <summary>
		/// Indexed [x, y, level], with y growing southward and level growing downward.
		/// </summary>
		private CaveNode[,,] cave = new CaveNode[xSize, ySize, levSize];
		/// <summary>
		/// The player starts at the centre of level 0, the cell that Form1_Load turns into the
		/// entrance.
		/// </summary>
		private int ixHere = xSize / 2;
		private int iyHere = ySize / 2;
		private int levHere = 0;
		/// <summary>
		/// True from a move into a cell until an action is taken there. It blocks moving on past a
		/// denizen and gates arrival events such as roof falls, the staff find and the dragon's
		/// appearance.
		/// </summary>
		private bool entering = false;
		/// <summary>
		/// Previous position, kept for Retreat and for sealing the cell behind after a roof fall.
		/// </summary>
		private int ixLast;
		private int iyLast;
		private int levLast;
		private int life = 100;
		/// <summary>
		/// Set by a plain move and cleared by any action, trap or forced move, so Retreat is
		/// offered only straight after walking in.
		/// </summary>
		private bool canRetreat = false;
		/// <summary>
		/// While false, cells are not marked explored, gold is not picked up and both views stop
		/// showing the map.
		/// </summary>
		private bool lamp = true;
		private Bitmap bitmapStairsUp;
		private Bitmap bitmapStairsDown;
		private Bitmap bitmapTrap;
		private Bitmap bitmapGoblin;
		private Bitmap bitmapTroll;
		private Bitmap bitmapDragon;
		private Bitmap bitmapWizard;
		private Bitmap bitmapTreasure;
		private int gold = 0;
		private bool staff = false;
		/// <summary>
		/// Keeps the staff from being found a second time once it has been sold to the wizard.
		/// </summary>
		private bool staffFound = false;
		private bool carpet = false;
		private bool sword = false;
		private bool poison = false;
		private int flask = 0;
		private bool flooding = false;
		/// <summary>
		/// Water surface as a fractional level; the player is under water when levHere - levFlood
		/// is positive. It starts at the bottom level and falls as the flood rises.
		/// </summary>
		private double levFlood = levSize - 1;
		Random random = new Random();
		/// <summary>
		/// Set only after a write to the score file succeeds; it gates score recording and the
		/// statistics and clear buttons.
		/// </summary>
		private bool recordScore = false;
		private string dataFilePath;

		public FormMain()
		{
			InitializeComponent();
		}

		public static string Version
		{
			get { return FormMain.version; }
		}

		/// <summary>
		/// Loads the sprites from a bitmaps folder relative to the working directory, making white
		/// transparent so they overlay the drawn cave, then generates the cave.
		/// </summary>
		private void Form1_Load(object sender, EventArgs e)
		{
			this.Text = FormMain.version;

			// Scores live in a cave folder under the user's application data; CreateDirectory does
			// nothing if the folder already exists.
			dataFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\cave";
			Directory.CreateDirectory(dataFilePath);

			labelAlert.Text = "";

			// locate the bit maps
			bitmapStairsUp = new Bitmap("bitmaps/stairs_up.bmp");
			bitmapStairsUp.MakeTransparent(Color.White);
			bitmapStairsDown = new Bitmap("bitmaps/stairs_down.bmp");
			bitmapStairsDown.MakeTransparent(Color.White);
			bitmapTrap = new Bitmap("bitmaps/trap.bmp");
			bitmapTrap.MakeTransparent(Color.White);
			bitmapGoblin = new Bitmap("bitmaps/goblin.bmp");
			bitmapGoblin.MakeTransparent(Color.White);
			bitmapTroll = new Bitmap("bitmaps/troll.bmp");
			bitmapTroll.MakeTransparent(Color.White);
			bitmapDragon = new Bitmap("bitmaps/dragon.bmp");
			bitmapDragon.MakeTransparent(Color.White);
			bitmapWizard = new Bitmap("bitmaps/wizard.bmp");
			bitmapWizard.MakeTransparent(Color.White);
			bitmapTreasure = new Bitmap("bitmaps/treasure.bmp");
			bitmapTreasure.MakeTransparent(Color.White);

			// set up new cave (keep trying until reachable at ends).

			int i, j, k, l, m, n;

			// Generation repeats until the entrance cell at the centre of level 0 reaches the
			// centre of the bottom level, counting stairs but not traps and ignoring flooding.
			do
			{
				for (i = 0; i < xSize; i++)
				{
					for (j = 0; j < ySize; j++)
					{
						for (k = 0; k < levSize; k++)
						{
							// First pass: each cell is a cavern with 50% chance. Caverns get a
							// troll 30% of the time, otherwise a goblin 30% of the time (21%
							// overall), and 75% get a treasure draw of 0 to 2k + 1 pieces, so 0 to
							// 7 on level index 3. Passage cells get neither.
							cave[i, j, k].Explored = false;
							cave[i, j, k].Cavern = (random.Next(100) < 50);
							cave[i, j, k].LinkSouth = false;
							cave[i, j, k].LinkNorth = false;
							cave[i, j, k].LinkEast = false;
							cave[i, j, k].LinkWest = false;
							cave[i, j, k].LinkDown = false;
							cave[i, j, k].LinkUp = false;
							cave[i, j, k].Trap = false;
							cave[i, j, k].GoldPut = false;
							if (!cave[i, j, k].Cavern)
							{
								cave[i, j, k].Denizen = null;
								cave[i, j, k].Treasure = 0;
							}
							else
							{
								if (random.Next(100) < 30)
									cave[i, j, k].Denizen = new Denizen("troll");
								else
									if (random.Next(100) < 30)
										cave[i, j, k].Denizen = new Denizen("goblin");
									else
										cave[i, j, k].Denizen = null;
								if (random.Next(100) < 75)
									cave[i, j, k].Treasure = random.Next(2 * (k + 1));
								else
									cave[i, j, k].Treasure = 0;
							}
						}
					}
				}

				// Second pass adds links. Each south and east link is a coin flip mirrored onto
				// the neighbour's north or west flag, so links stay symmetric. The last row and
				// column get no outward link, and row 0 and column 0 never receive a north or west
				// one.
				for (i = 0; i < xSize; i++)
				{
					for (j = 0; j < ySize; j++)
					{
						for (k = 0; k < levSize; k++)
						{
							if (j < ny)
							{
								cave[i, j, k].LinkSouth = (random.Next(100) < 50);
								cave[i, j + 1, k].LinkNorth = cave[i, j, k].LinkSouth;
							}
							if (i < xSize - 1)
							{
								cave[i, j, k].LinkEast = (random.Next(100) < 50);
								cave[i + 1, j, k].LinkWest = cave[i, j, k].LinkEast;
							}
							// Only caverns can have stairs down. A staircase forces the cell below
							// to be a cavern, which keeps the empty denizen and treasure it got in
							// the first pass. A cavern without stairs becomes a trap 3% of the
							// time.
							if (k < levSize - 1 & cave[i, j, k].Cavern)
							{
								cave[i, j, k].LinkDown = (random.Next(100) < 50);
								if (cave[i, j, k].LinkDown)
								{
									cave[i, j, k].Trap = false;
									cave[i, j, k + 1].LinkUp = cave[i, j, k].LinkDown;
									cave[i, j, k + 1].Cavern = true;
								}
								else
								{
									cave[i, j, k].Trap = (random.Next(100) < 3);
								}
							}
						}
					}
				}

			} while (ReachLocation(xSize / 2, ySize / 2, 0, xSize / 2, ySize / 2, (levSize - 1), true, false) == false);

			// the dragon's lair and wizard
			cave[xSize / 2, ySize / 2, 0].Cavern = true;
			// Level 0 has no other LinkUp, because generation sets LinkUp only on cells below a
			// staircase, so the entrance is the one place where going up escapes.
			cave[xSize / 2, ySize / 2, 0].LinkUp = true;
			cave[xSize / 2, ySize / 2, 0].Explored = true;
			cave[xSize / 2, ySize / 2, 0].Denizen = null;
			cave[xSize / 2, ySize / 2, 0].Treasure = 0;
			cave[xSize / 2, ySize / 2, 0].Trap = false;
			cave[xSize / 2, ySize / 2, levSize - 1].Cavern = true;
			cave[xSize / 2, ySize / 2, levSize - 1].Denizen = new Denizen("dragon");
			cave[xSize / 2, ySize / 2, levSize - 1].Treasure = 25;
			// The wizard goes on one of the bottom two levels (n is levSize - 1 or levSize - 2) at
			// a random column and row, replacing whatever denizen was there.
			l = random.Next(xSize);
			m = random.Next(ySize);
			n = (levSize - 1) - random.Next(2);
			cave[l, m, n].Cavern = true;
			cave[l, m, n].Denizen = new Denizen("wizard");

			// make sure controls are properly placed
			Form1_Resize(sender, e);

			// there is a cave around somewhere
			CaveInProgress();

			// set main control panel functions
			SetupControls();
		}

		/// <summary>
		/// Lays out three areas side by side: the whole-cave map at the left, the options panel at
		/// the right, and the square 3x3 view filling the gap between them, centred vertically.
		/// </summary>
		private void Form1_Resize(object sender, EventArgs e)
		{
			// move cave view to top left
			PictureBoxCave.Top = 0;
			PictureBoxCave.Left = 0;

			int cavewidth, caveheight;

			// set size of cave view
			caveheight = ClientSize.Height;
			// The map stacks levSize levels, each ySize cells plus one spare row high, so width
			// follows from height: with a 600-pixel height, 600 * 5 / (4 * 6) = 125.
			cavewidth = caveheight * xSize / (levSize * (ySize + 1));
			if (cavewidth > (ClientSize.Width - GroupBoxOptions.Width) / 3)
			{
				// If the map would take more than a third of the space left of the options panel,
				// both sides shrink by the same ratio. With a 500-wide client and a 200-wide panel
				// the limit is 100, so adjust is 0.8 and the 125 by 600 map becomes 100 by 480.
				double adjust = (double)((ClientSize.Width - GroupBoxOptions.Width) / 3) / cavewidth;
				cavewidth = (int)(adjust * cavewidth);
				caveheight = (int)(adjust * caveheight);
			}
			PictureBoxCave.Width = cavewidth;
			PictureBoxCave.Height = caveheight;
			
			// move option window
			GroupBoxOptions.Left = ClientSize.Width - GroupBoxOptions.Width;
			GroupBoxOptions.Top = 0;
			// The outcome panel is kept over the options panel so it can replace it when the game
			// ends.
			GroupBoxGameOutcome.Location = GroupBoxOptions.Location;
			GroupBoxGameOutcome.Size = GroupBoxOptions.Size;

			// fill area between with a 3x3 cave window

			// position and resize
			PictureBox3x3.Left = PictureBoxCave.Width;
			PictureBox3x3.Width = GroupBoxOptions.Left - PictureBox3x3.Left;
			// The 3x3 view stays square and shrinks to the client height if the gap is wider than
			// the window is tall.
			PictureBox3x3.Height = PictureBox3x3.Width;
			if (PictureBox3x3.Height > ClientSize.Height)
			{
				PictureBox3x3.Width = ClientSize.Height;
				PictureBox3x3.Height = ClientSize.Height;
			}
			PictureBox3x3.Top = (ClientSize.Height / 2) - (PictureBox3x3.Height / 2);

			// size and position level indicator label
			labelLevel.Left = PictureBox3x3.Left;
			labelLevel.Top = PictureBox3x3.Top - labelLevel.Height;

			// redraw images
			PictureBoxCave.Invalidate();
			PictureBox3x3.Invalidate();
		}

		/// <summary>
		/// The guard skips painting after the carpet has lifted the player above level 0, which
		/// leaves levHere at -1.
		/// </summary>
		private void PictureBoxCave_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			if (levHere > -1)
			{
				// Each level gets a band levh pixels high with cells of side w; at 600 pixels
				// high, levh is 150 and w is 25.
				int levh = PictureBoxCave.ClientSize.Height / levSize;
				int w = levh / (ySize + 1);
				int i, j, xx, yy, nr, ns, np;
				int lev;

				if (lamp)
				{
					using (Brush wwhite = new SolidBrush(Color.White))
					{
						using (Brush wdot = new SolidBrush(Color.LightGray))
						{
							// Passage cores are 2 * nr wide and caverns 2 * ns. Link stubs run np
							// from the centre, one pixel past the cell edge, so the stubs of
							// linked neighbours meet. With w = 25: nr 3, ns 10, np 13.
							nr = (int)(0.15 * w);
							ns = (int)(0.4 * w);
							np = (int)(0.5 * w) + 1;
							for (lev = 0; lev < levSize; lev++)
							{
								for (i = 0; i < xSize; i++)
								{
									xx = (int)((i + 0.5) * w);
									for (j = 0; j < ySize; j++)
									{
										// Only explored cells are drawn, the current one in white
										// and the rest in light gray. Stairs and traps do not
										// appear on this map.
										if (cave[i, j, lev].Explored)
										{
											Brush wtemp;
											if (i == ixHere & j == iyHere & lev == levHere)
											{
												wtemp = wwhite;
											}
											else
											{
												wtemp = wdot;
											}
											yy = (int)((j + 0.5) * w) + (lev * levh);
											if (cave[i, j, lev].Cavern)
											{
												g.FillRectangle(wtemp, xx - ns, yy - ns, 2 * ns, 2 * ns);
											}
											else
											{
												g.FillRectangle(wtemp, xx - nr, yy - nr, 2 * nr, 2 * nr);
											}
											if (cave[i, j, lev].LinkNorth)
											{
												g.FillRectangle(wtemp, xx - nr, yy - np, 2 * nr, np);
											}
											if (cave[i, j, lev].LinkSouth)
											{
												g.FillRectangle(wtemp, xx - nr, yy, 2 * nr, np);
											}
											if (cave[i, j, lev].LinkEast)
											{
												g.FillRectangle(wtemp, xx, yy - nr, np, 2 * nr);
											}
											if (cave[i, j, lev].LinkWest)
											{
												g.FillRectangle(wtemp, xx - np, yy - nr, np, 2 * nr);
											}
										}
									}
								}
							}
						}
					}
					using (Pen pwhite = new Pen(Color.White))
					{
						// The outline marks the three-cell square that the 3x3 view shows, centred
						// on the player within the current level's band.
						int xcur = (ixHere - 1) * w;
						int ycur = ((iyHere - 1) * w) + (levHere * levh);
						g.DrawRectangle(pwhite, xcur, ycur, 3 * w, 3 * w);
					}
				}
			}
		}
		
		private void PictureBox3x3_Paint(object sender, PaintEventArgs e)
		{
			if (levHere > -1)
			{
				Graphics g = e.Graphics;

				// With the lamp out, the close view is replaced by a dark message.
				if (!lamp)
				{
					using (Font dark = new Font("Arial", 20))
					{
						using (SolidBrush gray = new SolidBrush(Color.Gray))
						{
							g.Clear(Color.Black);
							g.DrawString("It's very, very dark!", dark, gray, 0, 0);
						}
					}
				}
				else
				{
					// caveh is one cell of the 3x3 view. r1, r and s are the passage half-width,
					// cavern half-size and stub length, and q is the jag size. At caveh 150 they
					// are 22, 60, 76 and 6.
					int caveh = PictureBox3x3.ClientSize.Height / 3;
					Pen pwhite = new Pen(Color.White);
					int r1, r, s, q;
					int iX;
					int iY;
					int kX;
					int kY;
					int i, j;
					int xx, yy, yoff;
					Brush blit, wtemp;
					int jj;
					int seed;
					Rectangle r2;
					Font fsml;
					int fsz;

					using (Brush wbig = new SolidBrush(Color.White))
					using (Brush wlit = new SolidBrush(Color.LightGray))
					using (Brush wdrk = new SolidBrush(Color.Gray))
					using (Brush wblack = new SolidBrush(Color.Black))
					{
						r1 = (int)(0.15 * caveh);
						r = (int)(0.4 * caveh);
						s = (int)(0.5 * caveh) + 1;

						// The neighbourhood is clamped to the grid, so at an edge only the
						// existing cells are drawn and that side of the view stays empty.
						iX = ixHere - 1;
						if (iX < 0)
							iX = 0;

						kX = ixHere + 1;
						if (kX > nx)
							kX = nx;

						iY = iyHere - 1;
						if (iY < 0)
							iY = 0;

						kY = iyHere + 1;
						if (kY > ny)
							kY = ny;

						q = s / 12;

						// Columns and rows are drawn from high to low index, so lower-indexed
						// cells are painted last and overlap those drawn before.
						for (j = kX; j >= iX; j--)
						{
							xx = (int)(((j - ixHere + 1) + 0.5) * caveh);
							for (i = kY; i >= iY; i--)
							{
								if (cave[j, i, levHere].Explored)
								{
									yy = (int)(((i - iyHere + 1) + 0.5) * caveh);
									if (j == ixHere & i == iyHere)
										wtemp = wlit;
									else
										wtemp = wdrk;
									// Each cell's seed comes from its grid position and is spaced
									// by 10, so the stub seeds (+1 to +4) never collide with a
									// neighbour's. The same seed gives the same jagged outline on
									// every repaint and on all 11 passes.
									seed = 10 * (j + (i * xSize) + (levHere * xSize * ySize));

									// Each shape is filled 11 times with the same outline: five
									// black copies shifted up-left by up to r / 10, five white
									// copies shifted down-right, then the cell's own fill on top,
									// giving a bevelled edge. At r 60 the shifts run from 1 to 6
									// pixels.
									for (jj = 1; jj <= 11; jj++)
									{
										blit = wbig;
										yoff = 0;
										if (jj <= 5)
										{
											blit = wblack;
											yoff = -(r * jj / 50);
										}
										else if (jj <= 10)
										{
											blit = wbig;
											yoff = (r * (jj - 5) / 50);
										}
										else
										{
											blit = wtemp;
											yoff = 0;
										}
										if (cave[j, i, levHere].Cavern)
										{
											g.FillPolygon(blit, JaggedRectangle(xx - r + yoff, yy - r + yoff, (2 * r), (2 * r), 8, 8, q, seed));
										}
										else
										{
											g.FillPolygon(blit, JaggedRectangle(xx - r1 + yoff, yy - r1 + yoff, (2 * r1), (2 * r1), 4, 4, q, seed));
										}
										if (cave[j, i, levHere].LinkNorth)
										{
											// Passages shift only across their width, so stub ends
											// still line up with the neighbouring cell.
											g.FillPolygon(blit, JaggedRectangle(xx - r1 + yoff, yy - s, (2 * r1), s, 1, 6, q, seed + 1));
										}
										if (cave[j, i, levHere].LinkSouth)
										{
											g.FillPolygon(blit, JaggedRectangle(xx - r1 + yoff, yy, (2 * r1), s, 1, 6, q, seed + 2));
										}
										if (cave[j, i, levHere].LinkEast)
										{
											g.FillPolygon(blit, JaggedRectangle(xx, yy - r1 + yoff, s, (2 * r1), 6, 1, q, seed + 3));
										}
										if (cave[j, i, levHere].LinkWest)
										{
											g.FillPolygon(blit, JaggedRectangle(xx - s, yy - r1 + yoff, s, (2 * r1), 6, 1, q, seed + 4));
										}
									}

									if (cave[j, i, levHere].LinkUp)
									{
										// Sprites take quarters of the cavern square: stairs up
										// top-right, stairs down and traps bottom-right, denizens
										// centred, and treasure in the top-left corner with its
										// count beside it.
										r2 = new Rectangle(xx, yy - r, r, r);
										g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
										g.DrawImage(bitmapStairsUp, r2);
									}

									if (cave[j, i, levHere].LinkDown)
									{
										r2 = new Rectangle(xx, yy, r, r);
										g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
										g.DrawImage(bitmapStairsDown, r2);
									}

									if (cave[j, i, levHere].Trap)
									{
										r2 = new Rectangle(xx, yy, r, r);
										g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
										g.DrawImage(bitmapTrap, r2);
									}

									if (cave[j, i, levHere].Denizen != null)
									{
										if (cave[j, i, levHere].Denizen.Type == "goblin")
										{
											r2 = new Rectangle(xx - r / 2, yy - r / 2, r, r);
											g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
											g.DrawImage(bitmapGoblin, r2);
										}
										if (cave[j, i, levHere].Denizen.Type == "troll")
										{
											r2 = new Rectangle(xx - r / 2, yy - r / 2, r, r);
											g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
											g.DrawImage(bitmapTroll, r2);
										}
										if (cave[j, i, levHere].Denizen.Type == "dragon")
										{
											r2 = new Rectangle(xx - r / 2, yy - r / 2, r, r);
											g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
											g.DrawImage(bitmapDragon, r2);
										}
										if (cave[j, i, levHere].Denizen.Type == "wizard")
										{
											r2 = new Rectangle(xx - r / 2, yy - r / 2, r, r);
											g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
											g.DrawImage(bitmapWizard, r2);
										}
									}

									if (cave[j, i, levHere].Treasure > 0)
									{
										r2 = new Rectangle(xx - r, yy - r, r / 2, r / 2);
										g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
										g.DrawImage(bitmapTreasure, r2);
										// Font sizes must be positive, so very small views fall
										// back to size 1.
										fsz = (int)(0.075 * caveh);
										if (fsz == 0) fsz = 1;
										using (fsml = new Font("Arial", fsz))
										{
											g.DrawString("  " + (cave[j, i, levHere].Treasure).ToString(), fsml, wblack, xx - r, yy - (r / 2));
										}
									}
								}
							}
						}
					}
					pwhite.Dispose();
				}

				// The level label is refreshed on each repaint and shown 1-based.
				labelLevel.Text = "Level " + (levHere + 1).ToString();
			}
		}

		/// <summary>
		/// Called at the end of every action, after Housekeeping has settled the new state.
		/// </summary>
		private void RefreshScreen()
		{
			PictureBoxCave.Invalidate();
			PictureBox3x3.Invalidate();
			SetupControls();
		}

		/// <summary>
		/// Applies one turn's consequences at the player's position in a fixed order: flood, traps,
		/// drowning, roof fall, gold, finds, dragon, poison, mapping and the stranded check. It
		/// does nothing once the game has ended.
		/// </summary>
		private void Housekeeping()
		{
			if (GroupBoxOptions.Visible)
			{
				if (flooding)
				{
					// A running flood rises 0 to 0.04 of a level per turn. A flood that is not
					// running starts at the bottom level with a 1 in 400 chance each turn.
					levFlood -= (random.Next(5) / 100.0);
				}
				else
				{
					if (random.Next(400) < 1)
					{
						flooding = true;
						levFlood = levSize - 1;
					}
				}

				// A trap fires only on a cell not yet explored. Marking the cell explored before
				// dropping stops the same trap firing again and lets the loop chain through traps
				// on successive levels.
				while (cave[ixHere, iyHere, levHere].Trap & !cave[ixHere, iyHere, levHere].Explored)
				{
					cave[ixHere, iyHere, levHere].Explored = true;
					levHere++;
					MessageBox.Show("You fall through a trap to level " + (levHere + 1).ToString(), version, MessageBoxButtons.OK);
					entering = true;
					canRetreat = false;
				}

				if (flooding)
				{
					// Once the water is nearly a full level above the player, stairs up lift them
					// one level; without stairs they drown.
					if (levHere - levFlood > 0.99)
					{
						if (cave[ixHere, iyHere, levHere].LinkUp)
						{
							MessageBox.Show("You are forced upstairs by rising water.", version, MessageBoxButtons.OK);
							levHere--;
							entering = true;
							canRetreat = false;
						}
						else
						{
							ReportOutcome("drowned", 0, -1000);
						}
					}
				}

				if (flooding & (levHere - levFlood > 0.0))
				{
					// Depth is shown in feet at six per level: levHere 3 with levFlood 2.5 gives 3
					// feet. Below one foot only a general warning is shown.
					int d = (int)((levHere - levFlood) * 6.0);
					if (d > 0)
						labelAlert.Text += "\nFlooding! Water depth " + d.ToString() + "'";
					else
						labelAlert.Text += "\nThe Cave is flooding!";
					pictureBoxWater.Visible = true;
					pictureBoxWater.Invalidate();
				}
				else
				{
					pictureBoxWater.Visible = false;
				}

				// On half a percent of arrivals, the cell just left is sealed. Every link is
				// removed on both sides, with bounds checks for the neighbours, and the cell is
				// marked unexplored so it drops off the map.
				if (entering & (random.Next(200) < 1))
				{
					MessageBox.Show("The roof falls in behind you!\nYou cannot go back.", version, MessageBoxButtons.OK);
					cave[ixLast, iyLast, levLast].LinkNorth = false;
					if (iyLast > 0) cave[ixLast, iyLast - 1, levLast].LinkSouth = false;
					cave[ixLast, iyLast, levLast].LinkSouth = false;
					if (iyLast < ny) cave[ixLast, iyLast + 1, levLast].LinkNorth = false;
					cave[ixLast, iyLast, levLast].LinkEast = false;
					if (ixLast < nx) cave[ixLast + 1, iyLast, levLast].LinkWest = false;
					cave[ixLast, iyLast, levLast].LinkWest = false;
					if (ixLast > 0) cave[ixLast - 1, iyLast, levLast].LinkEast = false;
					cave[ixLast, iyLast, levLast].LinkUp = false;
					if (levLast > 0) cave[ixLast, iyLast, levLast - 1].LinkDown = false;
					cave[ixLast, iyLast, levLast].LinkDown = false;
					if (levLast < nlev) cave[ixLast, iyLast, levLast + 1].LinkUp = false;
					cave[ixLast, iyLast, levLast].Explored = false;
					canRetreat = false;
				}

				// Gold is picked up automatically only from an unguarded cell where the player has
				// not deliberately left gold, above the water and with the lamp lit.
				if ((cave[ixHere, iyHere, levHere].Denizen == null) & (cave[ixHere, iyHere, levHere].Treasure > 0)
				& (!cave[ixHere, iyHere, levHere].GoldPut) & !(levHere - levFlood > 0.0) & lamp)
				{
					// pick up gold
					int found = cave[ixHere, iyHere, levHere].Treasure;
					labelAlert.Text += "\nYou pick up " + found + " gold piece" + Plural(found);
					gold += found;
					cave[ixHere, iyHere, levHere].Treasure = 0;
				}

				// The staff turns up with 2% chance on arrival at a new, unguarded cell while the
				// lamp is lit, and only once per game.
				if (entering & lamp & !staff & !staffFound & !cave[ixHere, iyHere, levHere].Explored & cave[ixHere, iyHere, levHere].Denizen == null && random.Next(100) < 2)
				{
					labelAlert.Text += "\nYou find an ornate carven staff.";
					staff = true;
					staffFound = true;
				}

				// dragon is attracted by gold
				if (entering & cave[ixHere, iyHere, levHere].Cavern & cave[ixHere, iyHere, levHere].Denizen == null && random.Next(200) < gold - 20)
				{
					// The chance grows with carried gold: none at 20 pieces or fewer, 40 in 200
					// (20%) at 60 pieces, and certain from 220.
					labelAlert.Text += "\nA dragon has been attracted\nby your treasure!";
					cave[ixHere, iyHere, levHere].Denizen = new Denizen("dragon");
				}

				if (!lamp)
				{
					labelAlert.Text += "\nYour lamp is out.\nGoblins have tinder boxes...";
				}

				if (poison)
				{
					life -= 1;
					labelLife.Text = life.ToString() + "%";
					pictureBoxLife.Invalidate();
					if (life <= 0)
					{
						ReportOutcome("poisoned", 0, -1000);
					}
				}

				// Cells are mapped only while the lamp is lit.
				if (lamp)
					cave[ixHere, iyHere, levHere].Explored = true;

				// The game is lost when the entrance cannot be reached from here, unless the
				// carpet is still held.
				if (!ReachEntrance(ixHere, iyHere, levHere) & !carpet)
				{
					ReportOutcome("underground", 0, -1000);
				}
			}
		}

		/// <summary>
		/// Enables buttons from the current cell's links. With a denizen present, moves are blocked
		/// on the turn of arrival, so the player must attack, approach or retreat first. Stairs
		/// down are also offered on a trap cell.
		/// </summary>
		private void SetupControls()
		{
			if (GroupBoxOptions.Visible)
			{
				if (cave[ixHere, iyHere, levHere].Denizen != null)
				{
					buttonNorth.Enabled = cave[ixHere, iyHere, levHere].LinkNorth & !entering;
					buttonSouth.Enabled = cave[ixHere, iyHere, levHere].LinkSouth & !entering;
					buttonEast.Enabled = cave[ixHere, iyHere, levHere].LinkEast & !entering;
					buttonWest.Enabled = cave[ixHere, iyHere, levHere].LinkWest & !entering;
					buttonUp.Enabled = cave[ixHere, iyHere, levHere].LinkUp & !entering;
					buttonDown.Enabled = (cave[ixHere, iyHere, levHere].LinkDown | cave[ixHere, iyHere, levHere].Trap) & !entering;
					buttonAttack.Enabled = cave[ixHere, iyHere, levHere].Denizen.CanFight;
					buttonApproach.Enabled = cave[ixHere, iyHere, levHere].Denizen.CanApproach;
					buttonRetreat.Enabled = canRetreat;
					buttonPickPut.Enabled = false;
					buttonDrinkElixir.Enabled = false;
					labelFlask.Text = "x " + flask.ToString();
					buttonUseMagicCarpet.Visible = false;
				}
				else
				{
					buttonNorth.Enabled = cave[ixHere, iyHere, levHere].LinkNorth;
					buttonSouth.Enabled = cave[ixHere, iyHere, levHere].LinkSouth;
					buttonEast.Enabled = cave[ixHere, iyHere, levHere].LinkEast;
					buttonWest.Enabled = cave[ixHere, iyHere, levHere].LinkWest;
					buttonUp.Enabled = cave[ixHere, iyHere, levHere].LinkUp;
					buttonDown.Enabled = cave[ixHere, iyHere, levHere].LinkDown | cave[ixHere, iyHere, levHere].Trap;
					buttonAttack.Enabled = false;
					buttonApproach.Enabled = false;
					buttonRetreat.Enabled = false;
					buttonPickPut.Enabled = cave[ixHere, iyHere, levHere].Cavern && ((gold + cave[ixHere, iyHere, levHere].Treasure) > 0);
					buttonDrinkElixir.Enabled = flask > 0;
					labelFlask.Text = "x " + flask.ToString();
					buttonUseMagicCarpet.Visible = carpet;
					buttonUseMagicCarpet.Enabled = carpet;
				}
				labelLife.Text = life.ToString() + "%";
				pictureBoxLife.Invalidate();
				// The inventory list sits below the alert text, whose height changes with the
				// messages.
				labelInvent.Top = labelAlert.Top + labelAlert.Height + pictureBoxLife.Height;
				labelInvent.Text = "You have:\nbackpack, dagger, lamp";
				if (lamp) labelInvent.Text += "(lit)";
				else labelInvent.Text += "(unlit)";
				if (staff) labelInvent.Text += "\nornate carven staff";
				if (sword) labelInvent.Text += "\nmagic sword";
				if (carpet) labelInvent.Text += "\nmagic carpet";
				if (flask > 0)
					labelInvent.Text += "\n" + flask + " flask" + Plural(flask) + " of elixir";
				if (gold > 0)
					labelInvent.Text += "\n" + gold + " gold piece" + Plural(gold);
				buttonClearScores.Enabled = recordScore;
				buttonStatistics.Enabled = recordScore;
			}
		}

		/// <summary>
		/// Moves do no bounds checks of their own: the buttons are enabled only where the cell has
		/// a link, and generation gives border cells no outward links. The old position is saved
		/// for Retreat and the roof fall.
		/// </summary>
		private void buttonNorth_Click(object sender, EventArgs e)
		{
			labelAlert.Text = "";
			ixLast = ixHere;
			iyLast = iyHere;
			levLast = levHere;
			iyHere -= 1;
			entering = true;
			canRetreat = true;
			Housekeeping();
			RefreshScreen();
		}

		private void buttonSouth_Click(object sender, EventArgs e)
		{
			labelAlert.Text = "";
			ixLast = ixHere;
			iyLast = iyHere;
			levLast = levHere;
			iyHere += 1;
			entering = true;
			canRetreat = true;
			Housekeeping();
			RefreshScreen();
		}

		private void buttonEast_Click(object sender, EventArgs e)
		{
			labelAlert.Text = "";
			ixLast = ixHere;
			iyLast = iyHere;
			levLast = levHere;
			ixHere += 1;
			entering = true;
			canRetreat = true;
			Housekeeping();
			RefreshScreen();
		}

		private void buttonWest_Click(object sender, EventArgs e)
		{
			labelAlert.Text = "";
			ixLast = ixHere;
			iyLast = iyHere;
			levLast = levHere;
			ixHere -= 1;
			entering = true;
			canRetreat = true;
			Housekeeping();
			RefreshScreen();
		}

		/// <summary>
		/// Going up from level 0 is possible only at the entrance, and it ends the game with the
		/// carried gold as the score.
		/// </summary>
		private void buttonUp_Click(object sender, EventArgs e)
		{
			labelAlert.Text = "";
			ixLast = ixHere;
			iyLast = iyHere;
			levLast = levHere;
			levHere -= 1;
			if (levHere < 0)
			{
				levHere = 0;
				ReportOutcome("escaped", gold, gold);
			}
			entering = true;
			canRetreat = true;
			Housekeeping();
			RefreshScreen();
		}

		private void buttonDown_Click(object sender, EventArgs e)
		{
			labelAlert.Text = "";
			ixLast = ixHere;
			iyLast = iyHere;
			levLast = levHere;
			levHere += 1;
			entering = true;
			canRetreat = true;
			Housekeeping();
			RefreshScreen();
		}

		/// <summary>
		/// A left click picks the nearest of the nine cell centres by Manhattan distance. With
		/// caveh 100, a click at (160, 40) is closest to (150, 50), which means north.
		/// </summary>
		private void PictureBox3x3_MouseClick(object sender, MouseEventArgs e)
		{
			if (GroupBoxOptions.Visible)
			{
				if (e.Button == MouseButtons.Left)
				{
					int caveh = PictureBox3x3.ClientSize.Height / 3;
					int yoff = 0;
					int xoff = 0;
					int csh = 1000000;
					for (int i = -1; i <= 1; i++)
					{
						int xx = (int)((caveh * (i + 1)) + (0.5 * caveh));
						for (int j = -1; j <= 1; j++)
						{
							int yy = (int)((caveh * (j + 1)) + (0.5 * caveh));
							int csh2 = Math.Abs(e.X - xx) + Math.Abs(e.Y - yy);
							if (csh2 < csh)
							{
								xoff = i;
								yoff = j;
								csh = csh2;
							}
						}
					}

					// A click on a neighbour acts as the matching move button, and only if that
					// button is enabled.
					if (yoff == -1 & xoff == 0 & buttonNorth.Enabled) buttonNorth_Click(sender, e);
					if (yoff == 1 & xoff == 0 & buttonSouth.Enabled) buttonSouth_Click(sender, e);
					if (xoff == -1 & yoff == 0 & buttonWest.Enabled) buttonWest_Click(sender, e);
					if (xoff == 1 & yoff == 0 & buttonEast.Enabled) buttonEast_Click(sender, e);

					// On the player's own cell, attack comes first; otherwise the upper half means
					// up and the lower half means down.
					if (xoff == 0 & yoff == 0)
					{
						if (buttonAttack.Enabled) { buttonAttack_Click(sender, e); return; }
						int cenUpDown = (int)((caveh * 1.5));
						if (e.Y <= cenUpDown & buttonUp.Enabled) { buttonUp_Click(sender, e); return; }
						if (e.Y > cenUpDown & buttonDown.Enabled) { buttonDown_Click(sender, e); return; }
					}
				}
				else
				{
					// Any other mouse button retreats if possible, and otherwise opens the gold
					// dialog.
					if (buttonRetreat.Enabled) { buttonRetreat_Click(sender, e); return; }
					if (buttonPickPut.Enabled) { buttonPickPut_Click(sender, e); }
				}
			}
		}

		/// <summary>
		/// Builds 2 * (hside + vside) points going down the left edge, along the bottom, up the
		/// right edge and back along the top. The four corners are exact, and the points between
		/// them are jittered by -jagsize to jagsize - 1 on both axes. The jitter comes from a
		/// Random seeded with seed, so the outline repeats; with 8 and 8 there are 32 points.
		/// </summary>
		private Point[] JaggedRectangle(int xLeft, int yTop, int xWidth, int yHeight, int hside, int vside, int jagsize, int seed)
		{
			int nn = 2 * (hside + vside);
			Point[] j = new Point[nn];
			Random jagrnd = new Random(seed);

			j[0] = new Point(xLeft, yTop);
			for (int i = 1; i < vside; i++)
			{
				j[i] = new Point(xLeft + jagrnd.Next(2 * jagsize) - jagsize, yTop + (int)(((double)i / vside) * yHeight) + jagrnd.Next(2 * jagsize) - jagsize);
			}
			j[vside] = new Point(xLeft, yTop + yHeight);
			for (int i = 1; i < hside; i++)
			{
				j[i + vside] = new Point(xLeft + (int)((((double)i / hside) * xWidth)) + jagrnd.Next(2 * jagsize) - jagsize, yTop + yHeight + jagrnd.Next(2 * jagsize) - jagsize);
			}
			j[hside + vside] = new Point(xLeft + xWidth, yTop + yHeight);
			for (int i = 1; i < vside; i++)
			{
				j[i + hside + vside] = new Point(xLeft + xWidth + jagrnd.Next(2 * jagsize) - jagsize, yTop + (int)((1 - (double)i / vside) * yHeight) + jagrnd.Next(2 * jagsize) - jagsize);
			}
			j[hside + (2 * vside)] = new Point(xLeft + xWidth, yTop);
			for (int i = 1; i < hside; i++)
			{
				j[i + hside + (2 * vside)] = new Point(xLeft + (int)((1 - (double)i / hside) * xWidth) + jagrnd.Next(2 * jagsize) - jagsize, yTop + jagrnd.Next(2 * jagsize) - jagsize);
			}

			return j;
		}

		/// <summary>
		/// Swaps the current and previous positions, so retreating twice returns to the cell
		/// retreated from. A 1% draught can put out the lamp.
		/// </summary>
		private void buttonRetreat_Click(object sender, EventArgs e)
		{
			labelAlert.Text = "";
			int tmp;
			tmp = ixHere;
			ixHere = ixLast;
			ixLast = tmp;
			tmp = iyHere;
			iyHere = iyLast;
			iyLast = tmp;
			tmp = levHere;
			levHere = levLast;
			levLast = tmp;
			if (lamp & random.Next(100) < 1)
			{
				labelAlert.Text += "\nThe draught blows out your lamp!";
				lamp = false;
			}
			Housekeeping();
			RefreshScreen();
		}

		/// <summary>
		/// The bar's width is life percent of the box. It is green from 50, gray from 25, red below
		/// that, and yellow while poisoned at any level.
		/// </summary>
		private void pictureBoxLife_Paint(object sender, PaintEventArgs e)
		{
			Brush wbrush;
			if (life >= 50)
			{
				wbrush = new SolidBrush(Color.Green);
			}
			else
			{
				if (life >= 25)
				{
					wbrush = new SolidBrush(Color.Gray);
				}
				else
				{
					wbrush = new SolidBrush(Color.Red);
				}
			}
			if (poison)
			{
				wbrush.Dispose();
				wbrush = new SolidBrush(Color.Yellow);
			}
			e.Graphics.FillRectangle(wbrush, 0, 0, pictureBoxLife.ClientSize.Width * life / 100, pictureBoxLife.ClientSize.Height);
			wbrush.Dispose();
		}

		/// <summary>
		/// Fights the denizen in the current cell; the button is enabled only when one is present
		/// and can be fought.
		/// </summary>
		private void buttonAttack_Click(object sender, EventArgs e)
		{
			labelAlert.Text = "";
			Denizen d = cave[ixHere, iyHere, levHere].Denizen;
			// Fighting the wizard turns the player into a toad half the time. The round is still
			// played out, but the game's outcome stays the toad.
			if (d.Type == "wizard" & (random.Next(100) < 50))
			{
				ReportOutcome("toad", 0, -100);
			}
			// The player wins when life is at least a 0 to 99 draw times the denizen's toughness.
			// With life 60 and a draw of 50, a toughness of 1 wins (60 >= 50) and 1.5 loses (60 <
			// 75), so lower life means more losses.
			bool playerWins = (!(life < (random.Next(100) * d.Toughness)));
			// override if dragon and magic sword (defeats faint-hearts
			if (d.Type == "dragon" && sword) playerWins = true;
			if (playerWins)
			{
				labelAlert.Text += "\nYou slay the " + d.Type;
				if (!lamp && d.Type == "goblin")
				{
					lamp = true;
					labelAlert.Text += "\nThe goblin had a tinder box;\nYou relight your lamp.";
				}

				// A slain troll carries an elixir flask three times in four.
				if ((d.Type == "troll" & (random.Next(4) < 3)))
				{
					flask += 1;
					labelAlert.Text += "\nThe troll carried a flask \nof strange elixir.";
				}
				cave[ixHere, iyHere, levHere].Denizen = null;
			}
			else
			{
				labelAlert.Text += "\n" + d.FightMessage;
				// A lost round costs a 0 to 14 draw times the toughness, and drops from 1 piece up
				// to all of the carried gold onto the cell's treasure.
				life -= (int)(random.Next(15) * d.Toughness);
				pictureBoxLife.Invalidate();
				labelLife.Text = life.ToString() + "%";
				if (life <= 0)
					ReportOutcome("dead", 0, -1000);
				if (gold > 0)
				{
					int dropped = (random.Next(gold)) + 1;
					labelAlert.Text += "\nYou drop " + dropped + " gold piece" + Plural(dropped) + ".";
					gold -= dropped;
					cave[ixHere, iyHere, levHere].Treasure = cave[ixHere, iyHere, levHere].Treasure + dropped;
				}
			}
			// Fighting ends the arrival, which lets the player move on past a surviving denizen.
			entering = false;
			canRetreat = false;
			Housekeeping();
			RefreshScreen();
		}

		private void buttonApproach_Click(object sender, EventArgs e)
		{
			// Only the wizard responds; approaching anything else just ends the arrival and runs
			// the turn.
			labelAlert.Text = "";
			// Approaching ends the arrival, unless the wizard moves the player to a new cell.
			entering = false;
			switch (cave[ixHere, iyHere, levHere].Denizen.Type)
			{
				case "wizard":
					int ix = ixHere;
					int iy = iyHere;
					int lev = levHere;
					if (staff)
					{
						// The first offer for the staff is 1 to 4, the wizard's limit is 10 to 49,
						// and each refusal raises the offer by 1 to 10. If the offer passes the
						// limit while the staff is kept, the player becomes a toad. With limit 20
						// and offer 3, refusals adding 8 and 10 reach 21 and end the game.
						int maxoffer = random.Next(40) + 10;
						int offer = random.Next(4) + 1;
						while ((offer <= maxoffer) && staff)
						{
							DialogResult res = MessageBox.Show("The wizard sees that you are carrying his lost staff.\nHe offers you " + offer + " gold piece" + Plural(offer) + " for it.\nDo you accept?", version, MessageBoxButtons.YesNo);
							if (res == DialogResult.Yes)
							{
								MessageBox.Show("The wizard pays you " + offer + " gold piece" + Plural(offer) + " and takes the staff.", version, MessageBoxButtons.OK);
								gold += offer;
								staff = false;
							}
							else
							{
								// improve offer
								offer += (random.Next(10)) + 1;
							}
						}
						if (staff) ReportOutcome("toad", 0, -100);
					}
					else
					{
						// Without the staff, effects are drawn from 13 until one applies to the
						// current state. Transport to the entrance always applies, so the loop
						// ends.
						bool actionTaken = false;
						while (!actionTaken)
						{
							int rnd = random.Next(13) + 1;
							switch (rnd)
							{
								case 1:
									if (gold > 0)
									{
										MessageBox.Show("The wizard vanishes your gold!", version, MessageBoxButtons.OK);
										gold = 0;
										actionTaken = true;
										entering = false;
										canRetreat = false;
									}
									break;
								case 2:
									if (levHere < nlev)
									{
										// The message adds 2 because levels are shown 1-based and
										// the player lands one level down. The stairs are replaced
										// by a trap, which reachability checks treat as a one-way
										// path down.
										MessageBox.Show("The wizard springs a trap!\nYou fall through to level " + (levHere + 2) + ".", version, MessageBoxButtons.OK);
										cave[ixHere, iyHere, levHere].LinkDown = false;
										cave[ixHere, iyHere, levHere + 1].LinkUp = false;
										cave[ixHere, iyHere, levHere].Trap = true;
										levHere += 1;
										actionTaken = true;
										entering = true;
										canRetreat = false;
									}
									break;
								case 3:
									if (!flooding)
									{
										MessageBox.Show("The wizard starts a flood!", version, MessageBoxButtons.OK);
										flooding = true;
										// The new flood starts 0.2 of a level above the player, so
										// about 1 foot of water shows at once.
										levFlood = levHere - 0.2;
										actionTaken = true;
										entering = false;
										canRetreat = false;
									}
									break;
								case 4:
									if (lamp)
									{
										MessageBox.Show("The wizard blows out your lamp!", version, MessageBoxButtons.OK);
										lamp = false;
										actionTaken = true;
										entering = false;
										canRetreat = false;
									}
									break;
								case 5:
									if (!carpet)
									{
										MessageBox.Show("The wizard gives you a magic carpet.\nIt can carry you up one level.\nIt can only be used once.", version, MessageBoxButtons.OK);
										carpet = true;
										actionTaken = true;
										entering = false;
										canRetreat = false;
									}
									break;
								case 6:
									MessageBox.Show("The wizard transports you back to the entrance.", version, MessageBoxButtons.OK);
									ixHere = xSize / 2;
									iyHere = ySize / 2;
									levHere = 0;
									actionTaken = true;
									entering = true;
									canRetreat = false;
									break;
								case 7:
									if (cave[ixHere, iyHere, levHere].LinkUp)
									{
										MessageBox.Show("The wizard causes the stairs to vanish!", version, MessageBoxButtons.OK);
										cave[ixHere, iyHere, levHere].LinkUp = false;
										if (levHere > 0) cave[ixHere, iyHere, levHere - 1].LinkDown = false;
										actionTaken = true;
										entering = false;
										canRetreat = false;
									}
									break;
								case 8:
									if (gold > 0)
									{
										MessageBox.Show("The wizard doubles your gold!", version, MessageBoxButtons.OK);
										gold = 2 * gold;
										actionTaken = true;
										entering = false;
										canRetreat = false;
									}
									break;
								case 9:
									if (!lamp)
									{
										MessageBox.Show("The wizard lights your lamp.", version, MessageBoxButtons.OK);
										lamp = true;
										actionTaken = true;
										entering = false;
										canRetreat = false;
									}
									break;
								case 10:
									if (poison)
									{
										MessageBox.Show("The wizard cures you of the effects of the poison.", version, MessageBoxButtons.OK);
										poison = false;
										actionTaken = true;
										entering = false;
										canRetreat = false;
									}
									break;
								case 11:
									if (flooding)
									{
										MessageBox.Show("The wizard stops the flooding and vanishes the water.", version, MessageBoxButtons.OK);
										flooding = false;
										levFlood = levSize - 1;
										actionTaken = true;
										entering = false;
										canRetreat = false;
									}
									break;
								case 12:
									if (!sword)
									{
										MessageBox.Show("The wizard gives you a magic sword which always defeats dragons.", version, MessageBoxButtons.OK);
										sword = true;
										actionTaken = true;
										entering = false;
										canRetreat = false;
									}
									break;
								case 13:
									if (life < 100)
									{
										MessageBox.Show("The wizard restores you to full health.", version, MessageBoxButtons.OK);
										life = 100;
										labelLife.Text = life.ToString() + "%";
										pictureBoxLife.Invalidate();
										poison = false;
										actionTaken = true;
										entering = false;
										canRetreat = false;
									}
									break;
							}
						}
					}
					
					// The wizard leaves the cell where he was approached, saved before any
					// transport. He reappears in a random cell of the bottom two levels, which is
					// made a cavern.
					cave[ix, iy, lev].Denizen = null;
					// find new place for wizard to appear
					ix = random.Next(xSize);
					iy = random.Next(ySize);
					lev = (levSize - 1) - random.Next(2);
					cave[ix, iy, lev].Cavern = true;
					cave[ix, iy, lev].Denizen = new Denizen("wizard");
					break;
				default:
					break;
			}
			canRetreat = false;
			Housekeeping();
			RefreshScreen();
		}

		/// <summary>
		/// The dialog edits both amounts. On OK they replace the bag and floor totals, and GoldPut
		/// stops Housekeeping from picking the floor gold straight back up.
		/// </summary>
		private void buttonPickPut_Click(object sender, EventArgs e)
		{
			labelAlert.Text = "";
			FormPickPut formPickPut = new FormPickPut();
			formPickPut.GoldInBag = gold;
			formPickPut.GoldOnFloor = cave[ixHere, iyHere, levHere].Treasure;
			formPickPut.MainX = this.Left;
			formPickPut.MainY = this.Top;
			formPickPut.ShowDialog();
			if (formPickPut.DialogResult == DialogResult.OK)
			{
				labelLevel.Text = "OK" + formPickPut.GoldInBag.ToString() + " " + formPickPut.GoldOnFloor.ToString();
				gold = formPickPut.GoldInBag;
				cave[ixHere, iyHere, levHere].Treasure = formPickPut.GoldOnFloor;
				cave[ixHere, iyHere, levHere].GoldPut = true;
			}
			formPickPut.Dispose();
			entering = false;
			canRetreat = false;
			Housekeeping();
			RefreshScreen();
		}

		/// <summary>
		/// Fills from the bottom in proportion to how far the water is above the player: at levHere
		/// - levFlood of 0.5, half the box is blue. The five lines mark sixths, one per foot of the
		/// alert's depth.
		/// </summary>
		private void pictureBoxWater_Paint(object sender, PaintEventArgs e)
		{

			if (flooding & (levHere - levFlood > 0.0))
			{
				int waterh = (int)(pictureBoxWater.ClientSize.Height * (levHere - levFlood));
				using (Brush blue = new SolidBrush(Color.Blue))
				{
					using (Pen wwline = new Pen(Color.White))
					{
						e.Graphics.FillRectangle(blue, 0, pictureBoxWater.ClientSize.Height - waterh, pictureBoxWater.ClientSize.Width, pictureBoxWater.ClientSize.Height);
						for (int i = 1; i <= 5; i++)
						{
							float tmp = pictureBoxWater.ClientSize.Height * (float)i / 6;
							e.Graphics.DrawLine(wwline, 0, tmp, pictureBoxWater.ClientSize.Width, tmp);
						}
					}
				}
				int depmax = 14;
				using (Brush wwhite = new SolidBrush(Color.White))
				{
					using (Font depth = new Font("Arial", depmax))
					{
						using (StringFormat cent = new StringFormat(StringFormatFlags.DirectionVertical))
						{
							cent.Alignment = StringAlignment.Center;
							cent.LineAlignment = StringAlignment.Center;
							e.Graphics.DrawString("Water Depth", depth, wwhite, (pictureBoxWater.ClientSize.Width / 2), (pictureBoxWater.ClientSize.Height / 2), cent);
						}
					}
				}
			}
		}

		/// <summary>
		/// Lifts the player one level regardless of stairs and is used up. From level 0 it escapes
		/// and leaves levHere at -1, which the paint handlers guard against.
		/// </summary>
		private void buttonUseMagicCarpet_Click(object sender, EventArgs e)
		{
			labelAlert.Text = "";
			labelAlert.Text += "\nZoosh! Zoom!";
			levHere -= 1;
			if (levHere < 0)
			{
				ReportOutcome("escaped", gold, gold);
			}
			carpet = false;
			entering = false;
			canRetreat = false;
			Housekeeping();
			RefreshScreen();
		}

		/// <summary>
		/// Healing adds 26 to 75, capped at 100: life 40 with a draw of 30 becomes 96. Healing also
		/// cures poison.
		/// </summary>
		private void buttonDrinkElixir_Click(object sender, EventArgs e)
		{
			labelAlert.Text = "";

			// 25% chance of poison
			if (random.Next(100) < 25)
			{
				labelAlert.Text += "\nThe elixir is poisonous!\nYou will lose 1% per turn.";
				poison = true;
			}
			else
			{
				labelAlert.Text += "\nThe elixir heals you.";
				life = life + 25 + random.Next(50) + 1;
				if (life > 100)
					life = 100;
				labelLife.Text = life.ToString() + "%";
				pictureBoxLife.Invalidate();
				poison = false;
			}
			flask -= 1;
			entering = false;
			canRetreat = false;
			Housekeeping();
			RefreshScreen();
		}

		string Plural(int number)
		{
			if (number == 1)
				return "";
			else
				return "s";
		}

		/// <summary>
		/// Builds the outcome message. When scores are recorded, it replaces this game's
		/// in-progress marker in the score file with the result and ranks it against the earlier
		/// results.
		/// </summary>
		void ReportOutcome(string result, int gold, int score)
		{
			// The first outcome of a turn is the game's outcome.
			if (!GroupBoxOptions.Visible)
				return;
			Outcome outcomeGame = new Outcome(result, gold, score);
			string messg = outcomeGame.Description();
			// if recording scores then locate any previous file results and compare
			if (recordScore)
			{
				// append new result to file
				// (1) read in the entire file
				string temp = File.ReadAllText(dataFilePath + @"\cave_scores.dat");
				// (2) chop off the record just written at the start (last 2 crlf chars)
				int posarse = temp.Substring(0, temp.Length - 2).LastIndexOf("\r\n");
				// Cutting at posarse + 2 keeps the line break that ends the previous record.
				if (posarse > -1)
				{
					// file contains one or more previous results
					temp = temp.Substring(0, posarse + 2);
				}
				else
				{
					// file was empty before adding new result
					temp = "";
				}

				// (3) now find out if this score is in top 100%
				string[] lines = temp.Split("\r\n".ToCharArray());
				// Splitting on the characters \r and \n leaves an empty entry between each pair,
				// which the empty-string check skips.
				int noresults = 0;
				int beating = 0;
				int bestscore = 0;
				foreach (string l in lines)
				{
					if (l != "")
					{
						Outcome gameOutcome = new Outcome(l);
						noresults++;
						if (outcomeGame.Score > gameOutcome.Score)
							beating++;
						if (gameOutcome.Score > bestscore)
							bestscore = gameOutcome.Score;
					}
				}
				int percentage;
				if (noresults > 0)
				{
					// This is the share of earlier games the score beats: beating 3 of 4 gives 75,
					// which earns "Good result!". With no earlier games it counts as 100.
					percentage = (100 * beating) / noresults;
				}
				else
				{
					percentage = 100;
				}
				// (4) now add results back in (if it was an outcome)
				temp += outcomeGame.ToString() + "\r\n";
				File.WriteAllText(dataFilePath + @"\cave_scores.dat", temp);

				// (5) if successful outcome, show score
				if (outcomeGame.Result == "escaped")
				{
					messg += "\n\nThis beats " + percentage + "% of previous games.";
					messg += "\n\nPrevious top score = " + bestscore + ".";
					if (percentage == 100)
						messg += "\n\nNew top score!";
					else if (percentage >= 95)
						messg += "\n\nOutstanding!";
					else if (percentage >= 75)
						messg += "\n\nGood result!";
				}
			}

			// Hiding the options panel ends play: Housekeeping, SetupControls and this method all
			// return early while it is hidden.
			GroupBoxGameOutcome.Location = GroupBoxOptions.Location;
			GroupBoxOptions.Visible = false;
			GroupBoxGameOutcome.Visible = true;
			buttonEndStatistics.Enabled = recordScore;
			labelGameOutcome.Text = messg;
		}

		private void buttonHelp_Click(object sender, EventArgs e)
		{
			// The help text is read from a file relative to the working directory.
			string messg = File.ReadAllText(@"cave_help.txt");
			MessageBox.Show(messg, version, MessageBoxButtons.OK);
		}

		/// <summary>
		/// After deleting, a fresh in-progress marker is written, so ReportOutcome still finds this
		/// game's record to replace.
		/// </summary>
		private void buttonClearScores_Click(object sender, EventArgs e)
		{
			if (recordScore)
			{
				DialogResult result = MessageBox.Show("Clear the scores stored in file?", version, MessageBoxButtons.OKCancel);
				if (result == DialogResult.OK)
				{
					try
					{
						File.Delete(dataFilePath + @"\cave_scores.dat");
						CaveInProgress();
					}
					catch
					{
						// unable to access file - give up
						recordScore = false;
					}
				}
			}
		}

		/// <summary>
		/// The marker has score -10. If the form closes before an outcome is reported, it stays in
		/// the file as an underground result.
		/// </summary>
		void CaveInProgress()
		{
			// enter a non-score at start of file to indicate cave is in progress and should be found around somewhere
			try
			{
				// see if file exists else create
				Outcome outcome = new Outcome("underground", 0, -10);
				File.AppendAllText(dataFilePath + @"\cave_scores.dat", outcome.ToString() + "\r\n");
				recordScore = true;
			}
			catch
			{
				// unable to access file - give up
				recordScore = false;
			}
		}

		/// <summary>
		/// Ending false opens the statistics mid-game; the end-of-game button passes true.
		/// </summary>
		private void buttonStatistics_Click(object sender, EventArgs e)
		{
			FormStatistics formStatistics = new FormStatistics();
			formStatistics.MainX = this.Left;
			formStatistics.MainY = this.Top;
			formStatistics.DataFilePath = dataFilePath;
			formStatistics.Ending = false;
			formStatistics.ShowDialog();
			formStatistics.Dispose();
		}

		// Dragon attracted by gold and wizard can take you back; so caves can be enclosed
		// have to check connectedness
		//   if flooding, - work out location of wizard
		//                - if reachable ignoring flood, check the entrance ignoring flood
		//                - else check the entrance above the water only
		//   else         check the entrance
		private bool ReachEntrance(int ix1, int iy1, int lev1)
		{
			// Scans every cell for the wizard, keeping the last one found. The wizard must be
			// reachable on the levels above the water; only then does the entrance check ignore
			// the water. All of these checks allow falling through traps.
			if (flooding)
			{
				// find wizard
				int ix = 0, iy = 0, lev = 0;
				bool foundw = false;
				for (int i = 0; i < xSize; i++)
				{
					for (int j = 0; j < ySize; j++)
					{
						for (int k = 0; k < levSize; k++)
						{
							if ((cave[i, j, k].Denizen != null) && (cave[i, j, k].Denizen.Type == "wizard"))
							{
								ix = i; iy = j; lev = k; foundw = true;
							}
						}
					}
				}
				bool reachw;
				if (foundw)
					reachw = ReachLocation(ix1, iy1, lev1, ix, iy, lev, false, true);
				else
					reachw = false;
				if (reachw)
					return (ReachLocation(ix1, iy1, lev1, xSize / 2, ySize / 2, 0, true, true));
				else
					return (ReachLocation(ix1, iy1, lev1, xSize / 2, ySize / 2, 0, false, true));
			}
			else
				return (ReachLocation(ix1, iy1, lev1, xSize / 2, ySize / 2, 0, false, true));
		}

		/// <summary>
		/// Flood-fills reachability from the start cell. Each sweep lets a cell become reachable
		/// from any neighbour it has a link to, and sweeps repeat until the count of reachable
		/// cells stops growing, which takes at most one sweep per cell plus a final one.
		/// </summary>
		private bool ReachLocation(int ix1, int iy1, int lev1, int ix2, int iy2, int lev2, bool throughFlood, bool throughTrap)
		{
			int accu1, accu2;
			bool[, ,] linkarray = new bool[xSize, ySize, levSize];
			int i, j, k;
			for (i = 0; i < xSize; i++)
				for (j = 0; j < ySize; j++)
					for (k = 0; k < levSize; k++)
						linkarray[i, j, k] = false;

			linkarray[ix1, iy1, lev1] = true;

			int reallevSize;
			if (!flooding || throughFlood)
			{
				reallevSize = levSize;
			}
			else
			{
				// While flooding, only levels down to one below the water surface are swept:
				// levFlood 1.7 gives 3, so levels 0 to 2.
				reallevSize = (int)(levFlood) + 2; // essential to add 2
				if (reallevSize > levSize) reallevSize = levSize;  // essential for safety
			}

			do
			{
				accu1 = 0;
				foreach (bool b in linkarray)
					if (b)
						accu1++;

				for (i = 0; i < xSize; i++)
				{
					for (j = 0; j < ySize; j++)
					{
						for (k = 0; k < reallevSize; k++)
						{
							if ((cave[i, j, k].LinkUp) & (k > 0))
							{
								linkarray[i, j, k] = linkarray[i, j, k] || linkarray[i, j, k - 1];
							}
							// A trap in the cell above makes this cell reachable from it, one way
							// only and only when throughTrap is set.
							if ((k > 0) && throughTrap && cave[i, j, k - 1].Trap)
							{
								linkarray[i, j, k] = linkarray[i, j, k] || linkarray[i, j, k - 1];
							}
							if (cave[i, j, k].LinkDown)
							{
								linkarray[i, j, k] = linkarray[i, j, k] || linkarray[i, j, k + 1];
							}
							if (cave[i, j, k].LinkNorth)
							{
								linkarray[i, j, k] = linkarray[i, j, k] || linkarray[i, j - 1, k];
							}
							if (cave[i, j, k].LinkSouth)
							{
								linkarray[i, j, k] = linkarray[i, j, k] || linkarray[i, j + 1, k];
							}
							if (cave[i, j, k].LinkEast)
							{
								linkarray[i, j, k] = linkarray[i, j, k] || linkarray[i + 1, j, k];
							}
							if (cave[i, j, k].LinkWest)
							{
								linkarray[i, j, k] = linkarray[i, j, k] || linkarray[i - 1, j, k];
							}
						}
					}
				}
				accu2 = 0;
				foreach (bool b in linkarray)
					if (b)
						accu2++;
			} while (accu2 > accu1);
			return (linkarray[ix2, iy2, lev2]);
		}
		/// <summary>
		/// Closing without a reported outcome leaves the in-progress marker as this game's record.
		/// </summary>
		private void buttonEnd_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		/// <summary>
		/// Opens the statistics in end-of-game mode.
		/// </summary>
		private void buttonEndStatistics_Click(object sender, EventArgs e)
		{
			FormStatistics formStatistics = new FormStatistics();
			formStatistics.MainX = this.Left;
			formStatistics.MainY = this.Top;
			formStatistics.DataFilePath = dataFilePath;
			formStatistics.Ending = true;
			formStatistics.ShowDialog();
			formStatistics.Dispose();
		}
	}
}
