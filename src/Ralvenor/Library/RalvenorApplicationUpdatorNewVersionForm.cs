using System.Windows.Forms;

namespace Ralvenor.Library
{
	/// <summary>
	/// Tells of a new version and its changes; Yes updates, No keeps the old version
	/// </summary>
	public class RalvenorApplicationUpdatorNewVersionForm : Form
	{
		private Label labelVersion = new Label { Dock = DockStyle.Top };
		private TextBox textBoxChanges = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
		private FlowLayoutPanel panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };

		public RalvenorApplicationUpdatorNewVersionForm()
		{
			Text = "Check for update";
			ClientSize = new System.Drawing.Size(450, 250);
			panelButtons.Controls.Add(new Button { Text = "No", DialogResult = DialogResult.No });
			panelButtons.Controls.Add(new Button { Text = "Yes", DialogResult = DialogResult.Yes });
			Controls.Add(textBoxChanges);
			Controls.Add(labelVersion);
			Controls.Add(panelButtons);
		}

		public string NewVersionInfo
		{
			get { return labelVersion.Text; }
			set
			{
				labelVersion.Text = value;
				// The label wraps its text and is made as high as the wrapped lines.
				labelVersion.Height = TextRenderer.MeasureText(value, labelVersion.Font, new System.Drawing.Size(ClientSize.Width, 0), TextFormatFlags.WordBreak).Height + labelVersion.Font.Height / 2;
			}
		}

		public string NewChangeInfo
		{
			get { return textBoxChanges.Text; }
			set { textBoxChanges.Text = value; }
		}
	}
}
