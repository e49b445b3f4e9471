/*
 * Label themed from Global that fills its container, centers text vertically at the left and is
 * skipped by tab navigation.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ZalvaRa
{
    class ThemedLabel : Label
    {
        public ThemedLabel()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Anchor = AnchorStyles.Top | AnchorStyles.Left;
            Font = Global.Font();
            ForeColor = Global.TextColor();
            FlatStyle = FlatStyle.Flat;
            TextAlign = ContentAlignment.MiddleLeft;
            TabStop = false;
            Dock = DockStyle.Fill;
            DoubleBuffered = true;
        }
    }
}
