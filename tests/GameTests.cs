/*
 * Checks each job of the main window through Game, which shows FormMain, reaches its private
 * fields and methods by reflection and feeds it scripted random numbers. Most tests call Blank to
 * leave only the entrance, then set fields such as gold or life and call RefreshScreen so the
 * buttons match. They then click and assert on fields, labels, the cave array, the dialogs'
 * messages or the scores file.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Cave.Tests
{
	/// <summary>
	/// One test for each job of the main window.
	/// </summary>
	public class GameTests
	{
		[Fact]
		public void StartBuildsTheCaveAndMarksTheGameInProgress()
		{
			// Showing the form has already built a cave from Random(1) and appended this game's
			// in-progress line, underground with score -10, after the earlier escaped game.
			using (Game g = new Game("escaped,5,5\r\n"))
			{
				Assert.True(g.Cave[2, 2, 0].Explored && g.Cave[2, 2, 0].LinkUp);
				Assert.Equal("dragon", g.Cave[2, 2, 3].Denizen.Type);
				Assert.Equal(25, g.Cave[2, 2, 3].Treasure);
				Assert.Equal("escaped,5,5\r\nunderground,0,-10\r\n", File.ReadAllText(g.ScoresFile));
				Assert.True(Game.Control<Button>(g.Form, "buttonUp").Enabled);

				// A first layout, which cannot reach the lair, gives cavern 0,0,0 a troll and
				// gold; the second gives it neither and has stairs from the entrance down.
				foreach (int layout in new[] { 1, 2 })
				{
					// Queues the draws for the cell pass: four for cavern 0,0,0, four for the
					// entrance on the second layout, and a single 99 for every other cell.
					for (int i = 0; i < 5; i++)
						for (int j = 0; j < 5; j++)
							for (int k = 0; k < 4; k++)
								foreach (int v in i + j + k == 0 ? (layout == 1 ? new[] { 0, 0, 0, 1 } : new[] { 0, 99, 99, 99 })
									: layout == 2 && i == 2 && j == 2 && k == 0 ? new[] { 0, 99, 99, 99 } : new[] { 99 })
									g.Random.Values.Enqueue(v);
					// The second pass queues 99 for each next row and next column a cell has, and
					// two more for cell 0,0,0 above the bottom level. The 0 on layout 2 at column
					// and row 2 is what the assertion of stairs down from the entrance rests on.
					for (int i = 0; i < 5; i++)
						for (int j = 0; j < 5; j++)
							for (int k = 0; k < 4; k++)
							{
								if (j < 4) g.Random.Values.Enqueue(99);
								if (i < 4) g.Random.Values.Enqueue(99);
								if (k < 3 && i + j + k == 0) { g.Random.Values.Enqueue(99); g.Random.Values.Enqueue(99); }
								if (k < 3 && layout == 2 && i == 2 && j == 2) g.Random.Values.Enqueue(0);
							}
				}
				// The assertions match the second layout, so the first is drawn and then
				// discarded.
				g.Call("Form1_Load", g.Form, System.EventArgs.Empty);
				Assert.True(g.Cave[0, 0, 0].Cavern && g.Cave[2, 2, 0].LinkDown);
				Assert.Null(g.Cave[0, 0, 0].Denizen);
				Assert.Equal(0, g.Cave[0, 0, 0].Treasure);
			}
		}

		[Fact]
		public void MovingByButtonAndByClickOnTheCloseUp()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Join(2, 2, 0, 1, 0, 0);
				// Entering the cell with 3 gold picks it up without a dialog.
				g.Cell(3, 2, 0).Treasure = 3;
				g.Click("buttonEast");
				Assert.Equal(3, g.Get<int>("ixHere"));
				Assert.True(g.Cave[3, 2, 0].Explored);
				Assert.Equal(3, g.Get<int>("gold"));
				Assert.Contains("You pick up 3 gold pieces", g.Text("labelAlert"));

				// Column 0, row 1 of the close-up is the cell west of the player, so a left click
				// there walks back to x 2.
				g.ClickCloseUp(MouseButtons.Left, 0, 1);
				Assert.Equal(2, g.Get<int>("ixHere"));
			}
		}

		[Fact]
		public void EscapingByTheStairsUpRecordsTheGold()
		{
			using (Game g = new Game("dead,0,-1000\r\n"))
			{
				g.Blank();
				g.Set("gold", 12);
				// A left click on the upper half of the player's own cell takes the stairs up. The
				// only earlier game scored -1000, so 12 beats all of them.
				g.ClickCloseUp(MouseButtons.Left, 1, 1, true);
				Assert.False(Game.Control<GroupBox>(g.Form, "GroupBoxOptions").Visible);
				Assert.StartsWith("You have escaped from the cave with 12 gold pieces.\n\nThis beats 100% of previous games.",
					g.Text("labelGameOutcome"));
				Assert.Equal("dead,0,-1000\r\nescaped,12,12\r\n", File.ReadAllText(g.ScoresFile));
			}
		}

		[Fact]
		public void FightingWinsOrLosesARound()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Cell(2, 2, 0).Denizen = new Denizen("goblin");
				g.Call("RefreshScreen");
				g.Random.Values = new Queue<int>(new[] { 99, 0 });
				g.Click("buttonAttack");
				Assert.Contains("You slay the goblin", g.Text("labelAlert"));
				Assert.Null(g.Cave[2, 2, 0].Denizen);

				// A troll beats a player whose life is below random * 2, wounds him for
				// random * 2 and makes him drop gold, which it then guards.
				g.Cell(2, 2, 0).Denizen = new Denizen("troll");
				g.Set("gold", 5);
				g.Call("RefreshScreen");
				// 99 * 2 = 198 is more than the life, so the round is lost, and a wound of 10 * 2
				// = 20 takes life from 100 to 80. Gold falls from 5 to 2, and the 3 dropped lie on
				// the floor.
				g.Random.Values = new Queue<int>(new[] { 99, 99, 10, 2 });
				g.Click("buttonAttack");
				Assert.Contains("The troll batters you", g.Text("labelAlert"));
				Assert.Equal(80, g.Get<int>("life"));
				Assert.Equal(2, g.Get<int>("gold"));
				Assert.Equal(3, g.Cave[2, 2, 0].Treasure);
			}
		}

		[Fact]
		public void ApproachingTheWizardDoesHisBiddingAndMovesHim()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Cell(2, 2, 0).Denizen = new Denizen("wizard");
				g.Set("gold", 4);
				g.Call("RefreshScreen");
				// The queued draw leads to the doubling, 4 to 8, after which the wizard reappears
				// at 4,4,2.
				g.Random.Values.Enqueue(7);
				g.Click("buttonApproach");
				Assert.Equal(new[] { "The wizard doubles your gold!" }, g.Messages);
				Assert.Equal(8, g.Get<int>("gold"));
				Assert.Null(g.Cave[2, 2, 0].Denizen);
				Assert.Equal("wizard", g.Cave[4, 4, 2].Denizen.Type);
			}
		}

		[Fact]
		public void RetreatingGoesBackWhereThePlayerCameFrom()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Join(2, 2, 0, 0, 1, 0);
				g.Cell(2, 3, 0).Denizen = new Denizen("troll");
				// Moving into the troll's cell disables the way back north, and a right click on
				// the player's own cell retreats instead.
				g.Click("buttonSouth");
				Assert.False(Game.Control<Button>(g.Form, "buttonNorth").Enabled);
				g.ClickCloseUp(MouseButtons.Right, 1, 1);
				Assert.Equal(2, g.Get<int>("iyHere"));
			}
		}

		[Fact]
		public void DrinkingElixirHealsOrPoisons()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Set("flask", 2);
				g.Set("life", 50);
				g.Call("RefreshScreen");
				// These draws make the flask heal, taking life from 50 to 85 and the flasks from 2
				// to 1.
				g.Random.Values.Enqueue(99);
				g.Random.Values.Enqueue(9);
				g.Click("buttonDrinkElixir");
				Assert.Equal(85, g.Get<int>("life"));
				Assert.Equal(1, g.Get<int>("flask"));

				// Poison costs 1% a turn, starting with this one.
				g.Random.Values.Enqueue(0);
				// A 0 makes the last flask poisonous: 85 falls to 84 and the drink button is
				// disabled.
				g.Click("buttonDrinkElixir");
				Assert.Contains("poisonous", g.Text("labelAlert"));
				Assert.Equal(84, g.Get<int>("life"));
				Assert.False(Game.Control<Button>(g.Form, "buttonDrinkElixir").Enabled);
			}
		}

		[Fact]
		public void TheMagicCarpetCarriesThePlayerUpOnce()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Set("carpet", true);
				// Level 1 is one below the entrance, and the carpet lifts the player to level 0
				// and is used up.
				g.Place(2, 2, 1);
				g.Click("buttonUseMagicCarpet");
				Assert.Equal(0, g.Get<int>("levHere"));
				Assert.False(g.Get<bool>("carpet"));
				Assert.False(Game.Control<Button>(g.Form, "buttonUseMagicCarpet").Visible);
			}
		}

		[Fact]
		public void HelpShowsTheHelpFile()
		{
			using (Game g = new Game())
			{
				g.Click("buttonHelp");
				// The help dialog must show the whole of cave_help.txt from the working folder.
				Assert.Equal(new[] { File.ReadAllText("cave_help.txt") }, g.Messages);
			}
		}

		[Fact]
		public void ClearScoresLeavesOnlyThisGame()
		{
			using (Game g = new Game("escaped,5,5\r\n"))
			{
				// Only this game's in-progress line, written at start, survives the clear.
				g.Click("buttonClearScores");
				Assert.Equal("underground,0,-10\r\n", File.ReadAllText(g.ScoresFile));
			}
		}

		[Fact]
		public void EndClosesTheWindow()
		{
			using (Game g = new Game())
			{
				g.Blank();
				// Taking the stairs up ends the game before End is clicked.
				g.Click("buttonUp");
				g.Click("buttonEnd");
				Assert.True(g.Form.IsDisposed);
			}
		}
	}
}
