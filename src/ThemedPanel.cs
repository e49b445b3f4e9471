/*
 * Base panel for HelpTab and ToolsTab: borderless, double-buffered, with the theme font and text
 * colour.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRa
{
	class ThemedPanel : System.Windows.Forms.Panel
	{
		public ThemedPanel()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{

			Size = new System.Drawing.Size(400, 200);
			Anchor = AnchorStyles.Top | AnchorStyles.Left;
			Location = new System.Drawing.Point(20, 60);
			Font = Global.Font();
			ForeColor = Global.TextColor();
			BorderStyle = BorderStyle.None;
			DoubleBuffered = true;
		}
	}
}
