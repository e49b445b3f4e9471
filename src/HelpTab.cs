/*
 * Fills its parent with a padded, vertically scrolling panel that shows the help resource text,
 * wrapped to the panel's width.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRa
{
	class HelpTab : ThemedPanel
	{

		private Label label;

		// Constructor
		public HelpTab()
		{
			InitializeComponent();
		}

		// GUI
		private void InitializeComponent()
		{
			// container
			var container = new System.Windows.Forms.Panel();
			container.Dock = DockStyle.Fill;
			container.Padding = new System.Windows.Forms.Padding(30);

			// label
			label = new ThemedLabel();
			label.Text = Properties.Resources.HelpFile;
			label.AutoSize = true;
			label.MaximumSize = new Size(container.Width, 0);
			label.Dock = DockStyle.None;

			container.Controls.Add(label);

			container.AutoScroll = false;
			container.HorizontalScroll.Enabled = false;
			container.HorizontalScroll.Visible = false;
			container.HorizontalScroll.Maximum = 0;
			container.AutoScroll = true;
			container.AutoSize = false;

			this.Controls.Add(container);

			label.MaximumSize = new Size(container.Width, 0);
			// The wrap width follows the container's width, less its padding, on every resize.
			container.Resize += (sender, e) => label.MaximumSize = new Size(container.ClientSize.Width - container.Padding.Horizontal, 0);
			this.Dock = DockStyle.Fill;

		}

		// External Functions

		public void HandleInvoke()
		{
			MessageBox.Show("You have invoked the Help");
		}
	}
}
