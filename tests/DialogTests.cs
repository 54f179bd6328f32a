/*
 * Drives the Pick/Put and Statistics dialogs through the main window's buttons, while Game's timer
 * answers each dialog and keeps its text. Pick/Put must move gold only on OK. Statistics must
 * leave this game's in-progress line out until the game has ended.
 */
using System.Windows.Forms;
using Xunit;

namespace Cave.Tests
{
	/// <summary>
	/// The Pick/Put and Statistics dialogs, opened by FormMain's buttons.
	/// </summary>
	public class DialogTests
	{
		[Fact]
		public void PickPutMovesGoldBetweenBagAndFloorOnOkOnly()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Set("gold", 5);
				// Bag 5 plus floor 3 makes 8, so setting the bag to 2 must show 6 on the floor.
				g.Cell(2, 2, 0).Treasure = 3;
				g.Call("RefreshScreen");
				string floor = null;
				g.Answer = f =>
				{
					Game.Control<NumericUpDown>(f, "numericUpDownBag").Value = 2;
					floor = Game.Control<Label>(f, "labelFloor").Text;
					return "OK";
				};
				g.Click("buttonPickPut");
				Assert.Equal("Gold on floor: 6", floor);
				Assert.Equal(2, g.Get<int>("gold"));
				Assert.Equal(6, g.Cave[2, 2, 0].Treasure);
				Assert.Contains("\n2 gold pieces", g.Text("labelInvent"));
				// The 2 left on the floor by the player must not be picked up again on the next
				// turn.
				g.Call("Housekeeping");
				Assert.Equal(2, g.Get<int>("gold"));

				g.Answer = f =>
				{
					Game.Control<NumericUpDown>(f, "numericUpDownBag").Value = 8;
					return "Cancel";
				};
				// A right click on the middle cell opens the dialog a second time, and Cancel must
				// leave both amounts as they were.
				g.ClickCloseUp(MouseButtons.Right, 1, 1);
				Assert.Equal(2, g.Messages.Count);
				Assert.Equal(2, g.Get<int>("gold"));
				Assert.Equal(6, g.Cave[2, 2, 0].Treasure);
			}
		}

		[Fact]
		public void StatisticsCountThisGameOnlyOnceItHasEnded()
		{
			// Showing the form also appends this game's in-progress line, which the first count of
			// 2 leaves out.
			using (Game g = new Game("escaped,30,30\r\ndead,0,-1000\r\n"))
			{
				g.Blank();
				g.Click("buttonStatistics");
				Assert.StartsWith("Games played: 2\n\nescaped: 1\nunderground: 0\ntoad: 0\ndrowned: 0\npoisoned: 0\ndead: 1\n\n",
					g.Messages[0]);

				g.Set("gold", 12);
				g.Click("buttonUp");
				// Escaping from the entrance ends the game, so its escaped line with 12 gold now
				// counts and ranks second.
				g.Click("buttonEndStatistics");
				Assert.Equal("Games played: 3\n\nescaped: 2\nunderground: 0\ntoad: 0\ndrowned: 0\npoisoned: 0\ndead: 1\n\n"
					+ "Best scores:\n1.  30  escaped\n2.  12  escaped  (this game)\n3.  -1000  dead", g.Messages[1]);
			}
		}
	}
}
