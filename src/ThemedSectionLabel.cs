/*
 * Section heading built on ThemedLabel, in a bold-italic font and the inactive colour, with no
 * margin.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRa
{
	class ThemedSectionLabel : ThemedLabel
	{

		// Constructor
		public ThemedSectionLabel()
		{
			InitializeComponent();
		}

		private void InitializeComponent() {
			Font = Global.BoldItalicFont();
			ForeColor = Global.InactiveColor();
			Margin = new System.Windows.Forms.Padding(0);
			DoubleBuffered = true;
		}
	}
}
