/*
 * Bordered list box in theme colours that fills its parent, is skipped by Tab and cannot take
 * focus.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRa
{
	class ThemedListBox : System.Windows.Forms.ListBox
	{

		public ThemedListBox() {
			InitializeComponent();
			SetStyle(ControlStyles.Selectable, false);

		}

		private void InitializeComponent() {
			Anchor = AnchorStyles.Top | AnchorStyles.Left;
			Font = Global.Font();
			ForeColor = Global.TextColor();
			BackColor = Global.UnmarkedColor();
			TabStop = false;
			Dock = DockStyle.Fill;
			BorderStyle = BorderStyle.FixedSingle;
			DoubleBuffered = true;

		}
	}
}
