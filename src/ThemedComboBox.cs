/*
 * Double-buffered combo box that cannot take focus and keeps its default colours and font.
 */
using System.Windows.Forms;

namespace ZalvaRa
{
	class ThemedComboBox : System.Windows.Forms.ComboBox
	{

		public ThemedComboBox() {
			InitializeComponent();
			SetStyle(ControlStyles.Selectable, false);

		}

		private void InitializeComponent() {
			DoubleBuffered = true;

		}
	}
}
