/*
 * Displays a small fixed dialog holding a file-name label and a progress bar, both docked to the
 * top; the updater drives it only through the two write-only properties, which forward straight to
 * those controls.
 */
using System.Windows.Forms;

namespace Ralvenor.Library
{
	/// <summary>
	/// Shows the progress of the update download of RalvenorApplicationUpdator
	/// </summary>
	public class RalvenorApplicationUpdatorProgressForm : Form
	{
		private Label labelFileName = new Label { Dock = DockStyle.Top };
		private ProgressBar progressBar = new ProgressBar { Dock = DockStyle.Top };

		public RalvenorApplicationUpdatorProgressForm()
		{
			Text = "Check for update";
			ClientSize = new System.Drawing.Size(300, 60);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Controls.Add(progressBar);
			Controls.Add(labelFileName);
		}

		public int PercentProgress
		{
			// The bar keeps its default range of 0 to 100, so the value is a percentage; a value
			// outside that range makes this setter throw ArgumentOutOfRangeException.
			set { progressBar.Value = value; }
		}

		public string FileNameInfo
		{
			set { labelFileName.Text = value; }
		}
	}
}
