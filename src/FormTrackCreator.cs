/*
 * Builds the Track Creator panel and its optional shortcut dialog. Pressing Create Tracks copies
 * every control's value into a fixed-position object array and hands it to TrackCreator.Run inside
 * one undo block. CreateForm builds a separate modal dialog whose four text boxes start from this
 * panel's current text. It stores the dialog in temporaryForm and the boxes in the public Temp
 * fields. ParseTemporaryForm then shows that dialog and reports whether OK closed it, building the
 * dialog first if CreateForm was never called. Each check box's text colour follows its checked
 * state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ScriptPortal.Vegas;

namespace ZalvaRa
{
    /// <summary>
    /// The Track Creator tab: one control for each value TrackCreator.Run reads, and the small
    /// dialog that the keyboard shortcut shows through CreateForm and ParseTemporaryForm.
    /// </summary>
    class FormTrackCreator : TableLayoutPanel
    {
        public enum WantsForm { All }

        /// <summary>
        /// The shortcut dialog's boxes. HandleInvoke reads them after the dialog closes with OK.
        /// </summary>
        public ThemedTextBox xTextBoxTemp;
        public ThemedTextBox yTextBoxTemp;
        public ThemedTextBox borderTextBoxTemp;
        public ThemedTextBox spaceForSubtitlesTextBoxTemp;
        /// <summary>
        /// The dialog CreateForm built last; ParseTemporaryForm shows this same instance.
        /// </summary>
        private Form temporaryForm;

        /// <summary>
        /// The controls are created when the field is initialized, so InitializeComponent only
        /// configures and places them.
        /// </summary>
        private Button bCreateTracks = new ThemedButton();
        private TextBox xTextBox = new ThemedTextBox();
        private TextBox yTextBox = new ThemedTextBox();
        private TextBox borderTextBox = new ThemedTextBox();
        private TextBox spaceForSubtitlesTextBox = new ThemedTextBox();
        private TextBox slotXTextBox = new ThemedTextBox();
        private TextBox slotYTextBox = new ThemedTextBox();
        private CheckBox gridCheckBox = new ThemedCheckBox();
        private CheckBox gridDoubleCheckBox = new ThemedCheckBox();
        private CheckBox gridTripleCheckBox = new ThemedCheckBox();
        private CheckBox slotsInvertCheckBox = new ThemedCheckBox();
        private CheckBox solidBorderCheckBox = new ThemedCheckBox();
        private ComboBox patternComboBox = new ThemedComboBox();
        private ComboBox cornerComboBox = new ThemedComboBox();
        private Label labelX = new ThemedLabel();
        private Label labelY = new ThemedLabel();
        private Label labelBorder = new ThemedLabel();
        private Label labelSpaceForSubtitles = new ThemedLabel();
        private Label labelPattern = new ThemedLabel();
        private Label labelSlotX = new ThemedLabel();
        private Label labelSlotY = new ThemedLabel();
        private Label labelCorner = new ThemedLabel();
        private Label separator = new ThemedLabel();
        private Label sectionLabelLayout = new ThemedSectionLabel();
        private Label sectionLabelPattern = new ThemedSectionLabel();
        private Label sectionLabelGrid = new ThemedSectionLabel();

        public FormTrackCreator()
        {
            InitializeComponent();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Composited painting draws the panel and its children together to cut flicker.
                cp.ExStyle |= 0x02000000;  // WS_EX_COMPOSITED
                return cp;
            }
        }

        /// <summary>
        /// Lays out the panel. Rows 1 to 6 hold the Layout section in columns 1 to 4 and the
        /// Pattern section in columns 6 to 8. Row 7 is a 10-pixel separator line, rows 8 and 9 hold
        /// the grid presets and the two-row Create Tracks button, and row 10 takes the remaining
        /// height. The 1% outer columns keep the controls off the edges. The defaults are divider 4
        /// by 3, border 10, and zero for subtitle space and slot offsets; both combo boxes start on
        /// their first item.
        /// </summary>
        private void InitializeComponent()
        {
            this.Location = new Point(0, 0);
            this.Name = "TrackCreatorTable";
            this.AutoSize = true;
            this.MinimumSize = new Size(300, 200);
            this.Dock = DockStyle.Fill;
            this.BackColor = Global.BGColor();

            bCreateTracks.Click += new EventHandler(BCreateTracks_Click);
            bCreateTracks.Dock = DockStyle.Fill;
            bCreateTracks.Text = "Create Tracks";
            bCreateTracks.Margin = new Padding(5, 15, 25, 15);

            sectionLabelLayout.Text = "Layout";
            sectionLabelLayout.Margin = new Padding(3, 0, 0, 0);
            sectionLabelPattern.Text = "Pattern";
            sectionLabelGrid.Text = "Grid Presets (build the grids instead of the pattern)";
            sectionLabelGrid.Margin = new Padding(3, 0, 0, 0);

            labelX.Text = "Divider X:";
            labelY.Text = "Divider Y:";
            labelBorder.Text = "Border:";
            labelSpaceForSubtitles.Text = "Space for Subtitles:";
            labelPattern.Text = "Pattern:";
            labelSlotX.Text = "Slot offset X:";
            labelSlotY.Text = "Slot offset Y:";
            labelCorner.Text = "Corners:";

            SetUpTextBox(xTextBox, "4");
            SetUpTextBox(yTextBox, "3");
            SetUpTextBox(borderTextBox, "10");
            SetUpTextBox(spaceForSubtitlesTextBox, "0");
            SetUpTextBox(slotXTextBox, "0");
            SetUpTextBox(slotYTextBox, "0");

            // Run parses slots 8 and 12 with Enum.Parse, so the items are the enum names as they
            // are; index 0 selects Grid and Rectangle.
            patternComboBox.Items.AddRange(Enum.GetNames(typeof(TrackCreator.Pattern)));
            patternComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            patternComboBox.SelectedIndex = 0;
            patternComboBox.Margin = new Padding(10, 6, 10, 5);
            patternComboBox.Dock = DockStyle.Fill;

            cornerComboBox.Items.AddRange(Enum.GetNames(typeof(TrackCreator.Corner)));
            cornerComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            cornerComboBox.SelectedIndex = 0;
            cornerComboBox.Margin = new Padding(10, 6, 10, 5);
            cornerComboBox.Dock = DockStyle.Fill;

            SetUpCheckBox(gridCheckBox, "Grid");
            SetUpCheckBox(gridDoubleCheckBox, "Grid Double");
            SetUpCheckBox(gridTripleCheckBox, "Grid Triple");
            SetUpCheckBox(slotsInvertCheckBox, "Half-cell slot steps");
            SetUpCheckBox(solidBorderCheckBox, "Solid border");

            separator.BackColor = Global.UnmarkedColor();
            separator.AutoSize = false;
            separator.Anchor = AnchorStyles.None;
            separator.Size = new Size(2000, 2);
            separator.TextAlign = ContentAlignment.MiddleCenter;
            separator.Dock = DockStyle.None;

            this.ColumnCount = 9;
            this.RowCount = 11;
            this.Padding = new Padding(5);

            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 1F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 1F));

            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));  //0
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F)); //1
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F)); //2
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F)); //3
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F)); //4
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F)); //5
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F)); //6
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F)); //7
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F)); //8
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F)); //9
            this.RowStyles.Add(new RowStyle(SizeType.Percent, 100F)); //10

            this.Controls.Add(sectionLabelLayout, 1, 1);
            this.SetColumnSpan(sectionLabelLayout, 4);
            AddLabelled(labelX, xTextBox, 1, 2);
            AddLabelled(labelY, yTextBox, 1, 3);
            AddLabelled(labelBorder, borderTextBox, 1, 4);
            AddLabelled(labelSpaceForSubtitles, spaceForSubtitlesTextBox, 1, 5);
            AddLabelled(labelCorner, cornerComboBox, 1, 6);

            this.Controls.Add(sectionLabelPattern, 6, 1);
            this.SetColumnSpan(sectionLabelPattern, 3);
            this.Controls.Add(patternComboBox, 6, 2);
            this.SetColumnSpan(patternComboBox, 3);
            this.Controls.Add(labelSlotX, 6, 3);
            this.SetColumnSpan(labelSlotX, 2);
            this.Controls.Add(slotXTextBox, 8, 3);
            this.Controls.Add(labelSlotY, 6, 4);
            this.SetColumnSpan(labelSlotY, 2);
            this.Controls.Add(slotYTextBox, 8, 4);
            this.Controls.Add(slotsInvertCheckBox, 6, 5);
            this.SetColumnSpan(slotsInvertCheckBox, 3);
            this.Controls.Add(solidBorderCheckBox, 6, 6);
            this.SetColumnSpan(solidBorderCheckBox, 3);

            this.Controls.Add(separator, 1, 7);
            this.SetColumnSpan(separator, 8);

            this.Controls.Add(sectionLabelGrid, 1, 8);
            this.SetColumnSpan(sectionLabelGrid, 5);
            this.Controls.Add(gridCheckBox, 1, 9);
            this.Controls.Add(gridDoubleCheckBox, 2, 9);
            this.Controls.Add(gridTripleCheckBox, 3, 9);
            this.Controls.Add(bCreateTracks, 6, 8);
            this.SetColumnSpan(bCreateTracks, 3);
            this.SetRowSpan(bCreateTracks, 2);

            this.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
        }

        /// <summary>
        /// The margins match the combo boxes, so text boxes and combos line up in the same rows.
        /// </summary>
        private void SetUpTextBox(TextBox textBox, string text)
        {
            textBox.Text = text;
            textBox.Dock = DockStyle.Fill;
            textBox.Margin = new Padding(10, 6, 10, 5);
        }

        /// <summary>
        /// Every check box starts unchecked and recolours itself through CheckBox_CheckedChanged
        /// whenever it is toggled.
        /// </summary>
        private void SetUpCheckBox(CheckBox checkBox, string text)
        {
            checkBox.Text = text;
            checkBox.Dock = DockStyle.Fill;
            checkBox.Checked = false;
            checkBox.TextAlign = ContentAlignment.MiddleLeft;
            checkBox.FlatStyle = FlatStyle.Flat;
            checkBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
            // Calling the handler once gives the box its inactive colour right away. No
            // CheckedChanged has fired yet, because the box was already unchecked.
            CheckBox_CheckedChanged(checkBox, EventArgs.Empty);
        }

        /// <summary>
        /// The label spans column and column + 1, and the control spans the next two. With column 1
        /// that fills columns 1 to 4, the width of the Layout heading.
        /// </summary>
        private void AddLabelled(Label label, Control control, int column, int row)
        {
            this.Controls.Add(label, column, row);
            this.SetColumnSpan(label, 2);
            this.Controls.Add(control, column + 2, row);
            this.SetColumnSpan(control, 2);
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // This handler is attached only in SetUpCheckBox, so the sender is always a CheckBox.
            CheckBox checkBox = sender as CheckBox;
            checkBox.ForeColor = checkBox.Checked ? Global.TextColor() : Global.InactiveColor();
        }

        void BCreateTracks_Click(object sender, EventArgs e)
        {
            // Run reads these by position, so keep this order. With no grid flag set the pattern
            // is built (Grid alone builds nothing); each grid flag set builds its own group.
            object[] values = new object[14];
            values[0] = false;
            values[1] = xTextBox.Text;
            values[2] = yTextBox.Text;
            values[3] = borderTextBox.Text;
            values[4] = gridCheckBox.Checked;
            values[5] = gridDoubleCheckBox.Checked;
            values[6] = gridTripleCheckBox.Checked;
            values[7] = spaceForSubtitlesTextBox.Text;
            // The items are the enum names as strings, so this yields the selected name. With
            // DropDownList style and index 0 set at start, there is always a selection.
            values[8] = Convert.ToString(patternComboBox.SelectedItem);
            values[9] = slotsInvertCheckBox.Checked;
            values[10] = slotXTextBox.Text;
            values[11] = slotYTextBox.Text;
            values[12] = Convert.ToString(cornerComboBox.SelectedItem);
            values[13] = solidBorderCheckBox.Checked;
            // The undo block groups everything Run changes into one undo step under this label.
            // The using statement closes the block even if Run throws.
            using (new UndoBlock("Lanrotec Create Tracks"))
                TrackCreator.Run(values);
        }

        /// <summary>
        /// Builds the shortcut dialog with the four values it asks for, prefilled from this
        /// panel's boxes, and keeps it for ParseTemporaryForm. The caller disposes it.
        /// </summary>
        public Form CreateForm(WantsForm wantsForm)
        {
            Form form = new Form()
            {
                Text = "Track Creator",
                Size = new Size(340, 260),
                MinimumSize = new Size(300, 240),
                StartPosition = FormStartPosition.CenterParent,
                BackColor = Global.BGColor(),
            };

            TableLayoutPanel tableLayoutPanel = new TableLayoutPanel
            {
                BackColor = Global.BGColor(),
                Dock = DockStyle.Fill,
                Padding = new Padding(10),
            };

            // New boxes replace the Temp fields on every call. Edits made in the dialog are not
            // copied back to this panel's boxes.
            xTextBoxTemp = new ThemedTextBox() { Text = xTextBox.Text, Dock = DockStyle.Fill };
            yTextBoxTemp = new ThemedTextBox() { Text = yTextBox.Text, Dock = DockStyle.Fill };
            borderTextBoxTemp = new ThemedTextBox() { Text = borderTextBox.Text, Dock = DockStyle.Fill };
            spaceForSubtitlesTextBoxTemp = new ThemedTextBox() { Text = spaceForSubtitlesTextBox.Text, Dock = DockStyle.Fill };

            Button cancel = new ThemedTempButton()
            {
                DialogResult = DialogResult.Cancel,
                Text = "Cancel",
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left,
            };
            // CancelButton lets Escape close the dialog with Cancel.
            form.CancelButton = cancel;

            Button ok = new ThemedTempButton()
            {
                DialogResult = DialogResult.OK,
                Text = "OK",
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right,
            };
            // AcceptButton lets Enter press OK, and the button's DialogResult closes the modal
            // dialog with OK.
            form.AcceptButton = ok;

            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            // Five equal rows: one for each of the four values, then the button row.
            for (int i = 0; i < 5; i++)
            {
                tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 20));
            }
            tableLayoutPanel.Controls.Add(new ThemedLabel() { Text = "Divider X:" }, 0, 0);
            tableLayoutPanel.Controls.Add(xTextBoxTemp, 1, 0);
            tableLayoutPanel.Controls.Add(new ThemedLabel() { Text = "Divider Y:" }, 0, 1);
            tableLayoutPanel.Controls.Add(yTextBoxTemp, 1, 1);
            tableLayoutPanel.Controls.Add(new ThemedLabel() { Text = "Border:" }, 0, 2);
            tableLayoutPanel.Controls.Add(borderTextBoxTemp, 1, 2);
            tableLayoutPanel.Controls.Add(new ThemedLabel() { Text = "Space for Subtitles:" }, 0, 3);
            tableLayoutPanel.Controls.Add(spaceForSubtitlesTextBoxTemp, 1, 3);
            tableLayoutPanel.Controls.Add(cancel, 0, 4);
            tableLayoutPanel.Controls.Add(ok, 1, 4);

            form.Controls.Add(tableLayoutPanel);
            // Kept so ParseTemporaryForm shows this dialog, the one whose boxes the Temp fields
            // point to.
            temporaryForm = form;
            return form;
        }

        /// <summary>
        /// Shows the dialog from CreateForm modally. True only when it closes with OK.
        /// </summary>
        public bool ParseTemporaryForm()
        {
            // Builds the dialog when CreateForm was not called first, so the Temp boxes exist
            // before anyone reads them.
            if (temporaryForm == null) { CreateForm(WantsForm.All); }
            // Closing with Cancel, Escape or the window's close box gives a result other than OK,
            // so the method returns false.
            return temporaryForm.ShowDialog() == DialogResult.OK;
        }
    }
}
