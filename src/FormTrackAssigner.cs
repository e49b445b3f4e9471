/*
 * Builds the track-assigner panel: a list of track groups plus a "Selected Tracks" row, cut-mode
 * radio buttons, toggle checkboxes whose label text doubles as their state, and buttons that each
 * run one TrackAssigner operation inside an UndoBlock. InitializeComponent wires the handlers and
 * lays the controls out on a grid. The list box is static, so RefreshTrackList only works after a
 * panel has been constructed. The effects button walks the selected video events one media at a
 * time and shows a dialog for each media.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ScriptPortal.Vegas;

namespace ZalvaRa
{
    class FormTrackAssigner : TableLayoutPanel
    {
        /// <summary>
        /// Static and shared by every instance. Each constructor replaces it, so RefreshTrackList
        /// fills the list box of the most recently built panel.
        /// </summary>
        static ListBox trackListBox;
        private Button bAssignTracks = new ThemedButton();
        private Button bCopyMediaMotion = new ThemedButton();
        private Button bKeepOnlySameMedia = new ThemedButton();
        private Button bCopyMediaEffects = new ThemedButton();
        private Button bExtend1 = new ThemedButton();
        private Button bExtend2 = new ThemedButton();
        private Button bExtend3 = new ThemedButton();
        private Button bReadData = new ThemedButton();
        /// <summary>
        /// Holds the three cut-mode radio buttons so RadioButton_Click can uncheck them all before
        /// checking the clicked one.
        /// </summary>
        private List<RadioButton> radioButtons = new List<RadioButton>();
		private RadioButton cutByMarker = new ThemedRadioButton();
        private RadioButton cutByRegion = new ThemedRadioButton();
        private RadioButton cutBySelection = new ThemedRadioButton();
		private CheckBox randCheckBox = new ThemedCheckBox();
		private CheckBox compositingModeCheckBox = new ThemedCheckBox();
		private CheckBox wholeTrackCheckBox = new ThemedCheckBox();
        private ComboBox comboCopyMediaMotion = new ThemedComboBox();
        private ComboBox comboCopyMediaEffects = new ThemedComboBox();
        private Label separator = new ThemedLabel();
        private Label separatorVertical = new ThemedLabel();
        private Label sectionLabelCopyMediaMotion = new ThemedSectionLabel();
        private Label sectionLabelExtend = new ThemedSectionLabel();
        private Label labelTrackGroups = new ThemedLabel();
        private Label labelOutsideTrackGroups = new ThemedLabel();

        public FormTrackAssigner()
		{
			InitializeComponent();
		}

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // WS_EX_COMPOSITED makes Windows paint this panel and its children
                // double-buffered, which reduces flicker when the grid resizes.
                cp.ExStyle |= 0x02000000;  // WS_EX_COMPOSITED
                return cp;
            }
        }

        /// <summary>
        /// After each toggle's starting text is set, its click handler is called once, which
        /// advances it one step. randCheckBox becomes "in order" (unchecked),
        /// compositingModeCheckBox becomes "Use tracks from this tool" (unchecked) and
        /// wholeTrackCheckBox becomes "at selection" (unchecked). RadioButton_Click(cutByMarker)
        /// then leaves only the marker option checked.
        /// </summary>
        private void InitializeComponent()
        {
            
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "TrackCreatorTable";
            this.AutoSize = true;
            this.MinimumSize = new Size(300, 200);
            this.Dock = DockStyle.Fill;
            this.BackColor = Global.BGColor();
            trackListBox = new ThemedListBox();

            bAssignTracks.Click += new EventHandler(BAssignTracks_Click);
            bAssignTracks.Dock = DockStyle.Fill;
            bAssignTracks.Text = "Assign Tracks";
            bAssignTracks.Margin = new Padding(5, 15, 25, 15);

            bCopyMediaMotion.Click += new EventHandler(BCopyMediaMotion_Click);
            bCopyMediaMotion.Margin = new Padding(10, 2, 10, 3);
            bCopyMediaMotion.Dock = DockStyle.Fill;
            bCopyMediaMotion.Text = "Motion to all";

            bKeepOnlySameMedia.Click += new EventHandler(BKeepOnlySameMedia_Click);
            bKeepOnlySameMedia.Margin = new Padding(10, 2, 10, 3);
            bKeepOnlySameMedia.Dock = DockStyle.Fill;
            bKeepOnlySameMedia.Text = "Keep only this";

            bCopyMediaEffects.Click += new EventHandler(BCopyMediaEffects_Click);
            bCopyMediaEffects.Margin = new Padding(10, 2, 10, 3);
            bCopyMediaEffects.Dock = DockStyle.Fill;
            bCopyMediaEffects.Text = "...effects for all";

            bExtend1.Click += new EventHandler(BExtend1_Click);
            bExtend1.Dock = DockStyle.Fill;
            bExtend1.Text = "1: Start Process";
            bExtend1.BackColor = Global.BGColor();

            bExtend2.Click += new EventHandler(BExtend2_Click);
            bExtend2.Dock = DockStyle.Fill;
            bExtend2.Text = "2: Calculate Motion";
            bExtend2.BackColor = Global.BGColor();

            bExtend3.Click += new EventHandler(BExtend3_Click);
            bExtend3.Dock = DockStyle.Fill;
            bExtend3.Text = "3: Clean up";
            bExtend3.BackColor = Global.BGColor();

            bReadData.Click += new EventHandler(BReadData_Click);
            bReadData.Dock = DockStyle.Fill;
            bReadData.Text = "Read Data";

            sectionLabelCopyMediaMotion.Text = "Adjust Videos from same Media";
            sectionLabelCopyMediaMotion.Margin = new Padding(3, 0, 0, 0);
            sectionLabelExtend.Text = "Extended Display";
            labelTrackGroups.Text = "In Trackgroups:";
            labelOutsideTrackGroups.Text = "Everywhere:";

            trackListBox.Dock = DockStyle.Fill;
            trackListBox.Margin = new Padding(5, 5, 5, 0);

            comboCopyMediaMotion.Items.Add("Track");
            comboCopyMediaMotion.Items.Add("Trackgroup");
            comboCopyMediaMotion.DropDownStyle = ComboBoxStyle.DropDownList;
            comboCopyMediaMotion.SelectedIndex = 0;
            comboCopyMediaMotion.Margin = new Padding(10, 6, 10, 5);
            comboCopyMediaMotion.Dock = DockStyle.Fill;

            comboCopyMediaEffects.Items.Add("Add selected");
            comboCopyMediaEffects.Items.Add("Update this clip's");
            comboCopyMediaEffects.Items.Add("Replace chain of");
                comboCopyMediaEffects.DropDownStyle = ComboBoxStyle.DropDownList;
            comboCopyMediaEffects.SelectedIndex = 0;
            comboCopyMediaEffects.Margin = new Padding(10, 6, 10, 5);
            comboCopyMediaEffects.Dock = DockStyle.Fill;

            separator.BackColor = Global.UnmarkedColor();
            separatorVertical.AutoSize = false;
            separatorVertical.Anchor = AnchorStyles.None;
            separator.Size = new Size(2000, 2);
            separator.TextAlign = ContentAlignment.MiddleCenter;
            separator.Dock = DockStyle.None;

            separatorVertical.BackColor = Global.UnmarkedColor();
            separatorVertical.AutoSize = false;
            separatorVertical.Anchor = AnchorStyles.None;
            separatorVertical.Size = new Size(2, 2000);
            separatorVertical.TextAlign = ContentAlignment.MiddleCenter;
            separatorVertical.Dock = DockStyle.None;


            randCheckBox.Text = "random (evenly)";
            randCheckBox.Dock = DockStyle.Fill;
            randCheckBox.Checked = true;
            randCheckBox.TextAlign = ContentAlignment.MiddleLeft;
            randCheckBox.Click += new EventHandler(RandCheckBox_Click);
            
            compositingModeCheckBox.Text = "Use compositing to assign";
            compositingModeCheckBox.Dock = DockStyle.Fill;
            compositingModeCheckBox.Checked = false;
            compositingModeCheckBox.TextAlign = ContentAlignment.MiddleLeft;
            compositingModeCheckBox.Margin = new Padding(5, 0, 5, 0);
            compositingModeCheckBox.FlatStyle = FlatStyle.Flat;
            compositingModeCheckBox.Click += new EventHandler(CompositingModeCheckBox_Click);
            
            wholeTrackCheckBox.Text = "whole timeline";
            wholeTrackCheckBox.Dock = DockStyle.Fill;
            wholeTrackCheckBox.Checked = false;
            wholeTrackCheckBox.TextAlign = ContentAlignment.MiddleLeft;
            wholeTrackCheckBox.Margin = new Padding(10, 0, 0, 0);
            wholeTrackCheckBox.FlatStyle = FlatStyle.Flat;
            wholeTrackCheckBox.Click += new EventHandler(WholeTrackCheckBox_Click);
            RandCheckBox_Click(randCheckBox, EventArgs.Empty);
            CompositingModeCheckBox_Click(compositingModeCheckBox, EventArgs.Empty);
            WholeTrackCheckBox_Click(wholeTrackCheckBox, EventArgs.Empty);

            cutByMarker.Text = "Cut by Markers";
            cutByMarker.Dock = DockStyle.Fill;
            cutByMarker.Checked = true;
            cutByMarker.TextAlign = ContentAlignment.MiddleLeft;
            cutByMarker.Click += new EventHandler(RadioButton_Click);

            cutByRegion.Text = "Cut by Region";
            cutByRegion.Dock = DockStyle.Fill;
            cutByRegion.Checked = true;
            cutByRegion.TextAlign = ContentAlignment.MiddleLeft;
            cutByRegion.Click += new EventHandler(RadioButton_Click);

            cutBySelection.Text = "Cut by Selection";
            cutBySelection.Dock = DockStyle.Fill;
            cutBySelection.Checked = true;
            cutBySelection.TextAlign = ContentAlignment.MiddleLeft;
            cutBySelection.Click += new EventHandler(RadioButton_Click);
            radioButtons.Add(cutByMarker);
            radioButtons.Add(cutByRegion);
            radioButtons.Add(cutBySelection);
            RadioButton_Click(cutByMarker, EventArgs.Empty);

            this.ColumnCount = 9;
			this.RowCount = 12;
			this.Padding = new Padding(5);
			this.Dock = DockStyle.Fill;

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

            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));//0
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));    //1
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));    //2
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));    //3
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F)); //4
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));    //5
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F)); //6
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F)); //7
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F)); //8
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F)); //9
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F)); //10
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));    //11
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));    //12
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));    //13
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));    //14
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));    //15
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));    //16

            this.Controls.Add(trackListBox, 1, 1);
            this.SetColumnSpan(trackListBox, 4);
            this.SetRowSpan(trackListBox, 6);

            this.Controls.Add(randCheckBox, 6, 5);
            this.SetColumnSpan(randCheckBox, 3);
            this.Controls.Add(cutByMarker, 6, 1);
            this.SetColumnSpan(cutByMarker, 3);
            this.Controls.Add(cutByRegion, 6, 2);
            this.SetColumnSpan(cutByRegion, 3);
            this.Controls.Add(cutBySelection, 6, 3);
            this.SetColumnSpan(cutBySelection, 3);
            this.Controls.Add(bAssignTracks, 6, 6);
            this.SetColumnSpan(bAssignTracks, 3);
            this.SetRowSpan(bAssignTracks, 2);


            this.Controls.Add(compositingModeCheckBox, 1, 7);
            this.SetColumnSpan(compositingModeCheckBox, 3);

            this.Controls.Add(separator, 1, 9);
            this.SetColumnSpan(separator, 8);

            this.Controls.Add(separatorVertical, 5, 10);
            this.SetRowSpan(separatorVertical, 7);

            this.Controls.Add(sectionLabelCopyMediaMotion, 1, 10);
            this.SetColumnSpan(sectionLabelCopyMediaMotion, 4);
            this.Controls.Add(labelTrackGroups, 1, 11);
            this.SetColumnSpan(labelTrackGroups, 2);
            this.Controls.Add(bKeepOnlySameMedia, 1, 12);
            this.SetColumnSpan(bKeepOnlySameMedia, 2);
            this.Controls.Add(bCopyMediaMotion, 3, 12);
            this.SetColumnSpan(bCopyMediaMotion, 2);
            this.Controls.Add(labelOutsideTrackGroups, 1, 13);
            this.SetColumnSpan(labelOutsideTrackGroups, 2);
            this.Controls.Add(wholeTrackCheckBox, 3, 13);
            this.SetColumnSpan(wholeTrackCheckBox, 2);

            this.Controls.Add(comboCopyMediaEffects, 1, 14);
            this.SetColumnSpan(comboCopyMediaEffects, 2);
            this.Controls.Add(bCopyMediaEffects, 3, 14);
            this.SetColumnSpan(bCopyMediaEffects, 2);

            this.Controls.Add(sectionLabelExtend, 6, 10);
            this.SetColumnSpan(sectionLabelExtend, 3);
            this.Controls.Add(bExtend1, 6, 11);
            this.SetColumnSpan(bExtend1, 3);
            this.Controls.Add(bExtend2, 6, 12);
            this.SetColumnSpan(bExtend2, 3);
            this.Controls.Add(bExtend3, 6, 13);
            this.SetColumnSpan(bExtend3, 3);

            this.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;
        }
        private void BCopyMediaMotion_Click(object sender, EventArgs e)
        {
            // The using statement disposes the UndoBlock even if the call throws.
            using (new UndoBlock("Lanrotec Adjust MediaMotion"))
                TrackAssigner.CopyMediaMotion();
        }

        /// <summary>
        /// Steps 1 to 3 are separate buttons, each with its own undo entry; the user runs them in
        /// the order their labels number them.
        /// </summary>
        private void BExtend1_Click(object sender, EventArgs e)
        {
            using (new UndoBlock("Lanrotec Extended Display Step 1"))
                TrackAssigner.MakeIntoExtendedDisplay1();
        }
        private void BExtend2_Click(object sender, EventArgs e)
        {
            using (new UndoBlock("Lanrotec Extended Display Step 2"))
                TrackAssigner.MakeIntoExtendedDisplay2();
        }
        private void BExtend3_Click(object sender, EventArgs e)
        {
            using (new UndoBlock("Lanrotec Extended Display Step 3"))
                TrackAssigner.FinishExtendedDisplay();
        }

        private void BKeepOnlySameMedia_Click(object sender, EventArgs e)
        {
            // Checked means the label reads "whole timeline"; unchecked means "at selection".
            using (new UndoBlock("Lanrotec Keep only one Media"))
                TrackAssigner.KeepOnlySelectedMedia(wholeTrackCheckBox.Checked);
        }

        private void BCopyMediaEffects_Click(object sender, EventArgs e)
        {
            // For each distinct media among the selected video events, shows a dialog listing the
            // first such event's effects, then copies the chosen effects to the others using that
            // media. Any exception stops the loop and is reported in a message box.
            try
            {
                int i = comboCopyMediaEffects.SelectedIndex;
                // Index 0 maps to Add, 1 to Update, and any other value to Replace.
                TrackAssigner.CopyMode mode = i == 0 ? TrackAssigner.CopyMode.Add : i == 1 ? TrackAssigner.CopyMode.Update : TrackAssigner.CopyMode.Replace;
                bool wholeTimeline = wholeTrackCheckBox.Checked;
                using FormForMediaCopy formMediaCopy = new FormForMediaCopy(i);
                List<VideoEvent> selectedEvents = Global.GetSelectedVideoEvents();
                // Each pass handles the first remaining event, then removes every event with the
                // same Media. For selection A1, B, A2, the first pass handles media A and drops A1
                // and A2; the second pass handles B.
                while (selectedEvents.Count != 0)
                {
                    // get selected media
                    VideoEvent currentVideoEvent = selectedEvents[0];
                    Media media = currentVideoEvent.ActiveTake.Media;
                    string mediaTitle = media.Title;
                    string tapeName = media.TapeName;
                    string takeName = currentVideoEvent.ActiveTake.Name;
                    // Null names are shown as empty text in the dialog label.
                    if (mediaTitle == null)
                        mediaTitle = "";
                    if (tapeName == null)
                        tapeName = "";
                    if (takeName == null)
                        takeName = "";
                    formMediaCopy.SetCurrentMediaLabel("Current Media:     " + mediaTitle + "\n\nTapename:     " + tapeName + "\n\nTake is named:     " + takeName);
                    formMediaCopy.UpdateListBox(currentVideoEvent);
                    formMediaCopy.ShowDialog();
                    // Cancel stops all remaining media; media already processed keep their
                    // changes.
                    if (formMediaCopy.DialogResult == DialogResult.Cancel) return;

                    List<string> selectedEffects = new List<string>();
                    List<string> allEffectNames = new List<string>();
                    for (int j = 0; j < formMediaCopy.listBox.Items.Count; j++)
                    {
                        // The dialog's list rows match this event's effects one to one and in order.
                        allEffectNames.Add(currentVideoEvent.Effects[j].PlugIn.UniqueID);
                        if (formMediaCopy.listBox.GetSelected(j))
                        {
                            selectedEffects.Add(currentVideoEvent.Effects[j].PlugIn.UniqueID);
                        }
                    }
                    // Each media gets its own undo entry.
                    using (new UndoBlock("Lanrotec Copy Media Effects"))
                        TrackAssigner.CopyMediaEffects(currentVideoEvent, selectedEffects, allEffectNames, mode, wholeTimeline);

                    // Iterates backwards so RemoveAt does not shift entries that have not been
                    // checked yet.
                    for (int j = selectedEvents.Count - 1; j >= 0; j--)
                    {
                        if (selectedEvents[j].ActiveTake.Media == media)
                        {
                            selectedEvents.RemoveAt(j);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("Catcher caught an Error. \n \nPlease inform me at: support@studio.example \n\n" + ex.Message);
            }
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox.Checked)
            {
                checkBox.ForeColor = Global.TextColor();
            }
            else
            {
                checkBox.ForeColor = Global.InactiveColor();
            }
        }

		private void WholeTrackCheckBox_Click(object sender, EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            // Cycles between two states by label text. Checked is set explicitly so the state
            // follows the label rather than the checkbox's own click toggle. Any other text is
            // left unchanged and only recolored.
            switch (checkBox.Text)
            {
                case "at selection":
                    checkBox.Text = "whole timeline";
                    checkBox.Checked = true;
                    break;
                case "whole timeline":
                    checkBox.Text = "at selection";
                    checkBox.Checked = false;
                    break;
                default:
                    break;
            }
            if (checkBox.Checked)
            {
                checkBox.ForeColor = Global.TextColor();
            }
            else
            {
                checkBox.ForeColor = Global.ButtonColor();
            }
        }
        private void RadioButton_Click(object sender, EventArgs e)
        {
            // Clears all three, then checks the sender, so exactly one cut mode stays selected.
            RadioButton clickedNow = sender as RadioButton;
            foreach (RadioButton radio in radioButtons)
            {
                radio.Checked = false;
            }
            clickedNow.Checked = true;
        }

        private void RandCheckBox_Click(object sender, EventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;
			// Three-state cycle: "in order" → "random" → "random (evenly)" → "in order". Both
			// random states are checked; BAssignTracks_Click tells them apart by the text.
			switch (checkBox.Text)
			{
				case "in order":
					checkBox.Text = "random";
					checkBox.Checked = true;
					break;
				case "random":
					checkBox.Text = "random (evenly)";
					checkBox.Checked = true;
					break;
				case "random (evenly)":
					checkBox.Text = "in order";
					checkBox.Checked = false;
					break;
				default:
					break;
			}
			if (checkBox.Checked)
			{
				checkBox.ForeColor = Global.TextColor();
			}
			else
			{
				checkBox.ForeColor = Global.InactiveColor();
			}
		}

		private void CompositingModeCheckBox_Click(object sender, EventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;
			// Checked only in the "Use compositing to assign" state.
			switch (checkBox.Text)
			{
				case "Use compositing to assign":
					checkBox.Text = "Use tracks from this tool";
					checkBox.Checked = false;
					break;
				case "Use tracks from this tool":
					checkBox.Text = "Use compositing to assign";
					checkBox.Checked = true;
					break;
				
				default:
					break;
			}
			if (checkBox.Checked)
			{
				checkBox.ForeColor = Global.TextColor();
			}
			else
			{
				checkBox.ForeColor = Global.ButtonColor();
			}
		}
		void BAssignTracks_Click(object sender, EventArgs e)
		{
			// Slot order is 0 list index, 1 random, 2 evenly, 3 cut mode, 4 compositing; keep it
			// when changing either side. With two track groups, index 2 is the "Selected Tracks"
			// row, and index -1 means nothing is selected.
			object[] parameter = new object[5];
			parameter[0] = trackListBox.SelectedIndex;
			parameter[1] = randCheckBox.Checked;
			parameter[2] = randCheckBox.Text == "random (evenly)";
            // Marker wins over region, and region over selection; RadioButton_Click keeps only one
            // checked anyway.
            parameter[3] = cutByMarker.Checked ? TrackAssigner.CutMode.Marker : cutByRegion.Checked ? TrackAssigner.CutMode.Region : TrackAssigner.CutMode.Selection;
			parameter[4] = compositingModeCheckBox.Checked;
			using (new UndoBlock("Lanrotec Assign Tracks"))
				TrackAssigner.Run(parameter);
		}
        void BReadData_Click(object sender, EventArgs e)
        {
            // Runs the same call as step 1 of the extended display, recorded under the
            // assign-tracks undo name.
            using (new UndoBlock("Lanrotec Assign Tracks"))
                TrackAssigner.MakeIntoExtendedDisplay1();
        }

        public static void RefreshTrackList()
        {
            // Rebuilds the list as one numbered row per track group, then a final "Selected
            // Tracks" row whose number equals the group count. For groups A and B this gives "(0)
            // A", "(1) B", "(2) Selected Tracks".
            Vegas myvegas = Global.Vegas;
            int i = 0;
            trackListBox.Items.Clear();
            trackListBox.BeginUpdate();
            if (myvegas.Project.TrackGroups.Count != 0)
            {
                foreach (TrackGroup trackGroup in myvegas.Project.TrackGroups)
                {
                    trackListBox.Items.Add("(" + i.ToString() + ") " + trackGroup.Name);
                    i++;
                }
            }
            trackListBox.Items.Add("(" + i.ToString() + ") Selected Tracks");
            
            trackListBox.EndUpdate();
            // Selects the first group, or "Selected Tracks" when the project has no groups.
            trackListBox.SelectedIndex = 0;
        }
    }
}
