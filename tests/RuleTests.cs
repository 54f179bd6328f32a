/*
 * Checks the rules beneath the main window's jobs: traps, rising water, drowning, a fight's
 * outcome, a cave-in, being cut off from the entrance and the wizard's staff. Each test builds a
 * small cave with Blank, Join and Cell and queues the random draws it needs. It then asserts on
 * messages, position, links or the recorded scores line.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Cave.Tests
{
	/// <summary>
	/// The rules that the jobs rest on: traps, flooding, cave-ins, gold and the game's ends.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void ATrapDropsThePlayerToTheLevelBelow()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Join(2, 2, 0, 1, 0, 0);
				// The stairs down and the link on level 1 give the cell below the trap a way back
				// to the entrance, so after the fall the options stay shown.
				g.Join(2, 2, 0, 0, 0, 1);
				g.Join(2, 2, 1, 1, 0, 0);
				g.Cell(3, 2, 0).Trap = true;
				g.Click("buttonEast");
				// Level index 1 is shown to the player as level 2.
				Assert.Equal(new[] { "You fall through a trap to level 2" }, g.Messages);
				Assert.Equal(1, g.Get<int>("levHere"));
				Assert.True(g.Cave[3, 2, 0].Explored && g.Cave[3, 2, 1].Explored);
				Assert.True(g.Get<System.Windows.Forms.GroupBox>("GroupBoxOptions").Visible);
			}
		}

		[Fact]
		public void RisingWaterForcesThePlayerUpstairs()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Join(2, 2, 0, 0, 0, 1);
				g.Place(2, 2, 1);
				g.Set("flooding", true);
				// A flood level of 0.0 with the player on level 1 is enough to force him up the
				// stairs to level 0.
				g.Set("levFlood", 0.0);
				g.Call("Housekeeping");
				Assert.Equal(new[] { "You are forced upstairs by rising water." }, g.Messages);
				Assert.Equal(0, g.Get<int>("levHere"));
			}
		}

		[Fact]
		public void DrowningIsTheOutcomeEvenWhereThePlayerIsCutOff()
		{
			using (Game g = new Game())
			{
				g.Blank();
				// Cell 0,0,3 has no links after Blank, yet a flood level of 1.9 still ends the
				// game drowned, scored -1000.
				g.Place(0, 0, 3);
				g.Set("flooding", true);
				g.Set("levFlood", 1.9);
				g.Call("Housekeeping");
				Assert.Equal("You have drowned.", g.Text("labelGameOutcome"));
				Assert.Equal("drowned,0,-1000", g.LastScore);
			}
		}

		[Fact]
		public void TheFirstOutcomeOfAFightStands()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Cell(2, 2, 0).Denizen = new Denizen("wizard");
				g.Set("life", 10);
				g.Call("RefreshScreen");
				// These draws lose a round to the wizard, and its wound of 14 * 2 = 28 would also
				// exceed the 10 life. The outcome kept is toad, scored -100, not dead.
				g.Random.Values = new Queue<int>(new[] { 0, 99, 14 });
				g.Click("buttonAttack");
				Assert.Equal("You have been turned into a toad!", g.Text("labelGameOutcome"));
				Assert.Equal("toad,0,-100", g.LastScore);
			}
		}

		[Fact]
		public void ACaveInClosesEveryWayOfTheCellBehind()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Join(2, 2, 0, 1, 0, 0);
				g.Join(3, 2, 0, 1, 0, 0);
				g.Set("carpet", true);
				g.Place(3, 2, 0);
				// The draws bring down the roof on the move east, cutting every link of the cell
				// just left, 3,2,0, and unmarking it, so the player can no longer retreat.
				g.Random.Values = new Queue<int>(new[] { 399, 0 });
				g.Click("buttonEast");
				Assert.Equal(new[] { "The roof falls in behind you!\nYou cannot go back." }, g.Messages);
				Assert.False(g.Cave[2, 2, 0].LinkEast || g.Cave[3, 2, 0].LinkWest || g.Cave[3, 2, 0].LinkEast || g.Cave[4, 2, 0].LinkWest);
				Assert.False(g.Cave[3, 2, 0].Explored);
				Assert.False(g.Get<bool>("canRetreat"));
			}
		}

		[Fact]
		public void WithNoWayToTheEntranceThePlayerIsTrapped()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Join(2, 2, 0, 0, 0, 1);
				g.Cell(2, 2, 1).Trap = true;
				g.Place(2, 2, 1);
				// With no way from the level below to the entrance, the game ends as trapped
				// underground, scored -1000.
				g.Click("buttonDown");
				Assert.Equal("You are trapped underground.", g.Text("labelGameOutcome"));
				Assert.Equal("underground,0,-1000", g.LastScore);
			}
		}

		[Fact]
		public void RefusingTheWizardsOffersForHisStaffMakesAToad()
		{
			using (Game g = new Game())
			{
				g.Blank();
				g.Cell(2, 2, 0).Denizen = new Denizen("wizard");
				g.Set("staff", true);
				g.Call("RefreshScreen");
				// Answering No to the offer for the staff turns the player into a toad, recorded
				// as toad,0,-100.
				g.Random.Values = new Queue<int>(new[] { 0, 3 });
				g.Answer = f => "No";
				g.Click("buttonApproach");
				Assert.Equal(new[] { "The wizard sees that you are carrying his lost staff.\nHe offers you 4 gold pieces for it.\nDo you accept?" }, g.Messages);
				Assert.Equal("toad,0,-100", g.LastScore);
			}
		}
	}
}
