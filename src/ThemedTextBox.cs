/*
 * Text box in the theme font that stays in the Tab order.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRa
{
	class ThemedTextBox : System.Windows.Forms.TextBox
	{

		public ThemedTextBox() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			Anchor = AnchorStyles.Top | AnchorStyles.Left;
			Font = Global.Font();
			TabStop = true;
			DoubleBuffered = true;
		}
	}
}
