/*
 * Panel holding a Debug Mode check box; toggling it sets Global.Debug and dims the box's text
 * while it is unchecked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;



namespace ZalvaRa
{
	class ToolsTab : ThemedPanel
	{

		private Label label;

		// Constructor
		public ToolsTab()
		{
			InitializeComponent();
		}

		// GUI
		private void InitializeComponent()
		{
			// first item
			label = new ThemedLabel();
			label.Text = "This is the second thing";
			label.Location = new System.Drawing.Point(40, 40);
			label.Size = new System.Drawing.Size(100, 20);
			
			// Create a new CheckBox
			CheckBox checkBox = new ThemedCheckBox();
			checkBox.Text = "Debug Mode";
			checkBox.Location = new System.Drawing.Point(40, 20);
			checkBox.Checked = false;
			checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			checkBox.CheckedChanged += DebugCheckBox_CheckedChanged;
			this.Controls.Add(checkBox);
		}

		/// <summary>
		/// Uses the text colour when the box is checked and the inactive colour when it is not,
		/// then copies the checked state into Global.Debug.
		/// </summary>
		private void DebugCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox chk = sender as CheckBox;
			if (chk.Checked) {
				chk.ForeColor = Global.TextColor();
			} else {
				chk.ForeColor = Global.InactiveColor();
			}
			Global.Debug = chk.Checked;
		}

		// External Functions

		public void HandleInvoke()
		{
			MessageBox.Show("You have invoked TrackAnimator");
		}
	}
}
