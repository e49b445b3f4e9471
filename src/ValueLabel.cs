/*
 * A flat, bordered, centre-aligned label that takes its font, text color and unmarked background
 * color from Global.
 */
using System.Drawing;
using System.Windows.Forms;

using ScriptPortal.Vegas;


namespace ZalvaRa
{
    class ValueLabel : Label
    {
        public ValueLabel()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Font = Global.Font();
            ForeColor = Global.TextColor();
            FlatStyle = FlatStyle.Flat;
            TabStop = false;
            BackColor = Global.UnmarkedColor();
            BorderStyle = BorderStyle.FixedSingle;
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            TextAlign = ContentAlignment.MiddleCenter;
            Margin = new Padding(3);
            Dock = DockStyle.None;
            DoubleBuffered = true;
        }
    }
}
