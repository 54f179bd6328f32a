/*
 * Checks Outcome's text form of result, gold and score, its message, and its ordering, which looks
 * at score alone.
 */
using System;
using System.Linq;
using Xunit;

namespace Cave.Tests
{
	public class OutcomeTests
	{
		[Fact]
		public void TextFormReadsBackAsWritten()
		{
			Outcome o = new Outcome("escaped,12,30");
			Assert.Equal(new object[] { "escaped", 12, 30 }, new object[] { o.Result, o.Gold, o.Score });
			Assert.Equal("escaped,12,30", o.ToString());
			Assert.Equal("You have escaped from the cave with 1 gold piece.", new Outcome("escaped", 1).Description());
			// A line without gold and score is rejected with an ArgumentException or a subclass.
			Assert.ThrowsAny<ArgumentException>(() => new Outcome("escaped"));
		}

		[Fact]
		public void RankingIsByScoreAlone()
		{
			Outcome[] outcomes = { new Outcome("dead,0,-1000"), new Outcome("escaped,9,9"), new Outcome("toad,0,-100") };
			Assert.Equal(new[] { 9, -100, -1000 }, outcomes.OrderByDescending(o => o).Select(o => o.Score));
			// The two-argument form takes its score from the gold, as the equal comparison with
			// toad,0,5 shows.
			Assert.Equal(0, new Outcome("escaped", 5).CompareTo(new Outcome("toad", 0, 5)));
			// Comparing with anything but an Outcome throws.
			Assert.Throws<ArgumentException>(() => new Outcome("escaped", 5).CompareTo("escaped,5,5"));
		}
	}
}
