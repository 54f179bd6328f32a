using System;
using System.Windows.Forms;

namespace Cave
{
	/// <summary>
	/// Moves gold between the player's bag and the floor of the cell. The two always add up to
	/// what they were when the dialog opened.
	/// </summary>
	public partial class FormPickPut : Form
	{
		public FormPickPut()
		{
			InitializeComponent();
		}

		public int GoldInBag { get; set; }

		public int GoldOnFloor { get; set; }

		public int MainX { get; set; }

		public int MainY { get; set; }

		private void FormPickPut_Load(object sender, EventArgs e)
		{
			this.Text = FormMain.Version;
			this.Left = MainX;
			this.Top = MainY;
			numericUpDownBag.Maximum = GoldInBag + GoldOnFloor;
			numericUpDownBag.Value = GoldInBag;
			numericUpDownBag_ValueChanged(sender, e);
		}

		private void numericUpDownBag_ValueChanged(object sender, EventArgs e)
		{
			labelFloor.Text = "Gold on floor: " + (GoldInBag + GoldOnFloor - (int)numericUpDownBag.Value);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			int total = GoldInBag + GoldOnFloor;
			GoldInBag = (int)numericUpDownBag.Value;
			GoldOnFloor = total - GoldInBag;
		}
	}
}
