/*
 * Check box in the theme font and text colour that cannot take focus.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRa
{
	class ThemedCheckBox : System.Windows.Forms.CheckBox
	{

		public ThemedCheckBox() {
			InitializeComponent();
			SetStyle(ControlStyles.Selectable, false);

		}

		private void InitializeComponent() {
			Font = Global.Font();
			ForeColor = Global.TextColor();
			DoubleBuffered = true;
		}

	}
}
