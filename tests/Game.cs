using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cave.Tests
{
	/// <summary>
	/// A Random whose Next(int) returns the queued values, then maxValue - 1, which rolls none
	/// of the game's chance events.
	/// </summary>
	class ScriptedRandom : Random
	{
		public Queue<int> Values = new Queue<int>();

		public override int Next(int maxValue)
		{
			return Values.Count > 0 ? Values.Dequeue() : maxValue - 1;
		}
	}

	/// <summary>
	/// FormMain shown as Program shows it, its scores folder in a temporary folder, its private
	/// parts reached by reflection. A timer answers each dialog that opens and keeps its text.
	/// </summary>
	class Game : IDisposable
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
		public readonly FormMain Form = new FormMain();
		public readonly ScriptedRandom Random = new ScriptedRandom();
		public readonly List<string> Messages = new List<string>();
		// Given an open dialog, the text of the button to click in it.
		public Func<Form, string> Answer = f => "OK";
		readonly string folder = Path.Combine(Path.GetTempPath(), "cave-test-" + Guid.NewGuid());
		readonly Timer timer = new Timer { Interval = 50 };

		public Game(string earlierScores = "")
		{
			Directory.CreateDirectory(Path.Combine(folder, "cave"));
			File.WriteAllText(ScoresFile, earlierScores);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
			timer.Tick += AnswerDialogs;
			timer.Start();
			Set("random", new Random(1));
			Form.Show();
			Set("random", Random);
		}

		public string ScoresFile
		{
			get { return Path.Combine(folder, "cave", "cave_scores.dat"); }
		}

		void AnswerDialogs(object sender, EventArgs e)
		{
			foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList())
			{
				FieldInfo text = f.GetType().GetField("msgbox_text", Private);
				Messages.Add(text != null ? (string)text.GetValue(f)
					: string.Join("\n", f.Controls.OfType<Label>().Select(l => l.Text)));
				string answer = Answer(f);
				f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == answer).PerformClick();
			}
		}

		public T Get<T>(string name)
		{
			return (T)typeof(FormMain).GetField(name, Private).GetValue(Form);
		}

		public void Set(string name, object value)
		{
			typeof(FormMain).GetField(name, Private).SetValue(Form, value);
		}

		public object Call(string method, params object[] args)
		{
			return typeof(FormMain).GetMethod(method, Private).Invoke(Form, args);
		}

		public static T Control<T>(Form form, string name)
		{
			return (T)form.GetType().GetField(name, Private).GetValue(form);
		}

		public void Click(string button)
		{
			Control<Button>(Form, button).PerformClick();
		}

		public string Text(string label)
		{
			return Control<Label>(Form, label).Text;
		}

		// A click on the close-up, in the cell at column and row 0 to 2; high picks the upper half.
		public void ClickCloseUp(MouseButtons button, int column, int row, bool high = false)
		{
			int caveh = Control<PictureBox>(Form, "PictureBox3x3").ClientSize.Height / 3;
			int y = row * caveh + (high ? caveh / 4 : caveh / 2);
			Call("PictureBox3x3_MouseClick", Form, new MouseEventArgs(button, 1, column * caveh + caveh / 2, y, 0));
		}

		public CaveNode[,,] Cave
		{
			get { return Get<CaveNode[,,]>("cave"); }
		}

		public ref CaveNode Cell(int x, int y, int lev)
		{
			return ref Cave[x, y, lev];
		}

		/// <summary>
		/// Empties the cave but for the entrance with its stairs up, puts the player there, and
		/// refreshes the controls.
		/// </summary>
		public void Blank()
		{
			Array.Clear(Cave, 0, Cave.Length);
			Cell(2, 2, 0) = new CaveNode { Cavern = true, LinkUp = true, Explored = true };
			Place(2, 2, 0);
		}

		public void Place(int x, int y, int lev)
		{
			Set("ixHere", x);
			Set("iyHere", y);
			Set("levHere", lev);
			Set("entering", false);
			Call("RefreshScreen");
		}

		// Opens a way both ways between a cell and the next one in the direction dx, dy or dlev.
		public void Join(int x, int y, int lev, int dx, int dy, int dlev)
		{
			ref CaveNode a = ref Cell(x, y, lev);
			ref CaveNode b = ref Cell(x + dx, y + dy, lev + dlev);
			if (dx == 1) { a.LinkEast = true; b.LinkWest = true; }
			if (dy == 1) { a.LinkSouth = true; b.LinkNorth = true; }
			if (dlev == 1) { a.LinkDown = true; b.LinkUp = true; }
			Call("RefreshScreen");
		}

		public string LastScore
		{
			get { return File.ReadAllLines(ScoresFile).Last(); }
		}

		public void Dispose()
		{
			timer.Dispose();
			Form.Dispose();
			Directory.Delete(folder, true);
		}
	}
}
