/*
 * Runs the main game window on the Windows Forms message loop.
 */
using System;
using System.Windows.Forms;

namespace Cave
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new FormMain());
		}
	}
}
