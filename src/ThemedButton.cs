/*
 * Flat 130x30 button using the Global font and colors, kept out of keyboard focus by clearing
 * Selectable.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ZalvaRa
{
    class ThemedButton : Button
    {
        public ThemedButton()
        {
            InitializeComponent();
            SetStyle(ControlStyles.Selectable, false);
        }

        private void InitializeComponent()
        {
            Size = new Size(130, 30);
            Anchor = AnchorStyles.Top | AnchorStyles.Left;
            Font = Global.Font();
            ForeColor = Global.TextColor();
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderColor = Global.LineColor();
            FlatAppearance.BorderSize = 1;
            BackColor = Global.ButtonColor();
        }

    }
}
