/*
 * Themed radio button that fills its parent; AutoCheck is off, so a click never changes Checked by
 * itself.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRa
{
	class ThemedRadioButton : System.Windows.Forms.RadioButton
	{

		public ThemedRadioButton() {
			InitializeComponent();
			SetStyle(ControlStyles.Selectable, false);

		}

		private void InitializeComponent() {
			Anchor = AnchorStyles.Top | AnchorStyles.Left;
			Font = Global.Font();
			ForeColor = Global.TextColor();
			TextAlign = ContentAlignment.MiddleLeft;
			TabStop = false;
			Dock = DockStyle.Fill;
			AutoCheck = false;
			DoubleBuffered = true;
		}

	}
}
