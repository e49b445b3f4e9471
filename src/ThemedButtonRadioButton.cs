/*
 * Flat, bordered radio button drawn as a push button in theme colours; it cannot take focus.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRa
{
	class ThemedButtonRadioButton : RadioButton
	{
		public ThemedButtonRadioButton() {
			InitializeComponent();
			SetStyle(ControlStyles.Selectable, false);
		}

		private void InitializeComponent() {
			Size = new System.Drawing.Size(130, 30);
			TextAlign = ContentAlignment.MiddleCenter;
			Font = Global.BoldFont();
			ForeColor = Global.TextColor();
			FlatStyle = FlatStyle.Flat;
			FlatAppearance.BorderColor = Global.LineColor();
			FlatAppearance.BorderSize = 1;
			BackColor = Global.BGColor();
			Appearance = Appearance.Button;
			DoubleBuffered = true;
		}
	}
}
