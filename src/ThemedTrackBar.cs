/*
 * Themed slider from 1 to 8 that starts at 4, with no Tab stop and no focus.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRa
{
	class ThemedTrackBar : System.Windows.Forms.TrackBar
	{

		public ThemedTrackBar() {
			InitializeComponent();
			SetStyle(ControlStyles.Selectable, false);

		}

		private void InitializeComponent() {
			Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			Font = Global.Font();
			ForeColor = Global.TextColor();
			TabStop = false;

			Minimum = 1;
			Maximum = 8;
			Value = 4;
			LargeChange = 2;
			TickFrequency = 1;
			TickStyle = TickStyle.BottomRight;

			Margin = new Padding(0,10,0,-40);
			Padding = new Padding(0, 0, 0, 0);
			Size = new Size(130, 10);
			AutoSize = false;

			DoubleBuffered = true;
		}
	}
}
