/*
 * Starts the Windows Forms application on an STA thread and shows TrainerDialog as its main window
 * until it closes.
 */
using System;
using System.Windows.Forms;

namespace Trainer1x7x
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(defaultValue: false);
			Application.Run(new TrainerDialog());
		}
	}
}
