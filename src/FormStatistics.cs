using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Cave
{
	/// <summary>
	/// Shows the record of past games kept in the scores file, one Outcome a line.
	/// </summary>
	public partial class FormStatistics : Form
	{
		private static string[] results = { "escaped", "underground", "toad", "drowned", "poisoned", "dead" };

		public FormStatistics()
		{
			InitializeComponent();
		}

		// The folder of the scores file.
		public string DataFilePath { get; set; }

		// True once the game has ended: the file's last line is then this game's result, not its
		// in-progress line.
		public bool Ending { get; set; }

		public int MainX { get; set; }

		public int MainY { get; set; }

		private void FormStatistics_Load(object sender, EventArgs e)
		{
			this.Text = FormMain.Version;
			this.Left = MainX;
			this.Top = MainY;

			List<Outcome> outcomes = new List<Outcome>();
			string text = File.ReadAllText(DataFilePath + @"\cave_scores.dat");
			foreach (string l in text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
				outcomes.Add(new Outcome(l));
			// The last line belongs to this game: its result once it has ended, else its
			// in-progress line, which is left out.
			Outcome thisGame = null;
			if (outcomes.Count > 0)
			{
				if (Ending)
					thisGame = outcomes[outcomes.Count - 1];
				else
					outcomes.RemoveAt(outcomes.Count - 1);
			}

			string messg = "Games played: " + outcomes.Count + "\n";
			foreach (string result in results)
				messg += "\n" + result + ": " + outcomes.Count(o => o.Result == result);

			messg += "\n\nBest scores:";
			int rank = 0;
			foreach (Outcome o in outcomes.OrderByDescending(o => o).Take(10))
			{
				rank++;
				messg += "\n" + rank + ".  " + o.Score + "  " + o.Result;
				if (o == thisGame)
					messg += "  (this game)";
			}
			labelStatistics.Text = messg;
		}
	}
}
