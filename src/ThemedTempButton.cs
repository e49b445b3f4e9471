/*
 * Flat button in the theme's button colour with a one-pixel border in the line colour.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRa
{
	class ThemedTempButton : System.Windows.Forms.Button
	{

		public ThemedTempButton() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			Size = new System.Drawing.Size(130, 30);
			Anchor = AnchorStyles.Top | AnchorStyles.Left;
			Font = Global.Font();
			ForeColor = Global.TextColor();
			FlatStyle = FlatStyle.Flat;
			FlatAppearance.BorderColor = Global.LineColor();
			FlatAppearance.BorderSize = 1;
			BackColor = Global.ButtonColor();
			DoubleBuffered = true;
		}
	}
}
