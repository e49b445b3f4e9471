/*
 * Builds a docked settings panel for animating tracks and turns the state of its controls into
 * calls on TrackAnimator. InitializeComponent creates the controls, lays them out in a table grid
 * and wires their events. It then fires the handlers of both mode checkboxes and of the center
 * radio button once, to set the starting state. After that, the radio buttons keep the direction
 * field current, the track bars update their value labels, and each mode checkbox stores its state
 * in its own Text. The two buttons read all of this when clicked and call TrackAnimator.Run or
 * DeleteKeyframes inside an UndoBlock; two public helpers work on a video event's first motion
 * keyframe and on project markers.
 */
using ScriptPortal.Vegas;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ZalvaRa
{
    class FormTrackAnimator : TableLayoutPanel
    {
        /// <summary>
        /// WinForms reads CreateParams when the window handle is created, so ORing this extended
        /// style bit into the base result applies it to every handle this panel gets.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get { CreateParams cp = base.CreateParams; cp.ExStyle |= 0x02000000; return cp; }
        }

        public FormTrackAnimator()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The order of steps matters here. Each handler is attached before it is called directly,
        /// and the radio list is filled before RadioButton_Click runs, so that call can uncheck
        /// every button. The direct checkbox calls advance each checkbox one step from the Text set
        /// just above. The mode checkbox ends as "At Current Cursor Location", unchecked. The
        /// compositing checkbox ends as "Use AMT tracks", also unchecked.
        /// </summary>
        private void InitializeComponent()
        {
            //
            // TrackAnimatorGrid
            //
            this.Location = new Point(0, 0);
            this.Name = "TrackAnimatorTable";
            this.AutoSize = true;
            this.MinimumSize = new Size(300, 200);
            this.Dock = DockStyle.Fill;
            this.BackColor = Global.BGColor();
            this.DoubleBuffered = true;
            {
                animationTypeListBox = new ThemedListBox();
                animationTypeListBox.Dock = DockStyle.Fill;
                animationTypeListBox.Margin = new Padding(5, 5, 5, 0);
                animationTypeListBox.DataSource = Enum.GetValues(typeof(TrackAnimator.AnimationType));

                bAnimateTracks.Click += new EventHandler(BAnimateTracks_Click);
                bAnimateTracks.Dock = DockStyle.Fill;
                bAnimateTracks.Text = "Animate Tracks";
                bAnimateTracks.Margin = new Padding(15, 5, 15, 5);

                bDeleteKeyframes.Click += new EventHandler(BDeleteKeyframes_Click);
                bDeleteKeyframes.Dock = DockStyle.Fill;
                bDeleteKeyframes.Text = "Delete Keyframes";

                movingSpeedLabel.Text = "Movement Speed:";

                animationSpeedLabel.Text = "Animation Speed:";

                amplitudeLabel.Text = "Amplitude:";

                animationModeLabel.Text = "Repeating:";

                amplitudeValueLabel.Dock = DockStyle.Fill;
                amplitudeValueLabel.Text = "1x";

                movingSpeedValueLabel.Dock = DockStyle.Fill;
                movingSpeedValueLabel.Text = "1x";

                animationSpeedValueLabel.Dock = DockStyle.Fill;
                animationSpeedValueLabel.Text = "1x";

                labelAnimationTarget.Text = "Target for Animation:";

                labelAnimationStyle.Text = "Animationstyle:";
                labelAnimationStyle.ForeColor = Global.LineColor();

                labelCenterpoint.Text = "Center of Animation:";
                labelCenterpoint.ForeColor = Global.LineColor();

                labelTransition.Text = "Transition:";
                labelTransition.ForeColor = Global.LineColor();

                sectionLabelDirection.Text = "Direction";

                sectionLabelAdvanced.Text = "Advanced Settings";
                sectionLabelAdvanced.Margin = new Padding(3, 0, 0, 0);

                sectionLabelDelete.Text = "Remove Animation";
                sectionLabelDelete.Margin = new Padding(3, 0, 0, 0);


                amplitudeTrackBar.ValueChanged += new EventHandler(this.AmplitudeTrackBar_ValueChanged);
                movingSpeedTrackBar.ValueChanged += new EventHandler(this.MovingSpeedTrackBar_ValueChanged);
                animationSpeedTrackBar.ValueChanged += new EventHandler(this.AnimationSpeedTrackBar_ValueChanged);

                comboAnimationStyle.Items.Add("Smooth");
                comboAnimationStyle.Items.Add("Punchy");
                comboAnimationStyle.Items.Add("To Beat");
                comboAnimationStyle.DropDownStyle = ComboBoxStyle.DropDownList;
                comboAnimationStyle.SelectedIndex = 0;
                comboAnimationStyle.Margin = new Padding(10, 6, 10, 5);
                comboAnimationStyle.Dock = DockStyle.Fill;

                comboAnimationTarget.Items.Add("Trackgroup");
                comboAnimationTarget.Items.Add("Sel. Video(s)");
                comboAnimationTarget.Items.Add("Sel. Media");
                comboAnimationTarget.DropDownStyle = ComboBoxStyle.DropDownList;
                comboAnimationTarget.SelectedIndex = 0;
                comboAnimationTarget.Margin = new Padding(10, 15, 10, 5);
                comboAnimationTarget.Dock = DockStyle.Fill;


                comboCenterpoint.Items.Add("Screen Center");
                comboCenterpoint.Items.Add("Sel. Video(s)");
                comboCenterpoint.Items.Add("Sel. Track(s)");
                comboCenterpoint.DropDownStyle = ComboBoxStyle.DropDownList;
                comboCenterpoint.SelectedIndex = 0;
                comboCenterpoint.Margin = new Padding(10, 6, 10, 5);
                comboCenterpoint.Dock = DockStyle.Fill;

                comboTransition.Items.Add("None");
                comboTransition.Items.Add("Into next");
                comboTransition.Items.Add("Into next (fx)");
                comboTransition.Items.Add("From last");
                comboTransition.Items.Add("From last (fx)");
                comboTransition.DropDownStyle = ComboBoxStyle.DropDownList;
                comboTransition.SelectedIndex = 0;
                comboTransition.Margin = new Padding(10, 6, 10, 5);
                comboTransition.Dock = DockStyle.Fill;

                comboDeleteKeyframes.Items.Add("In Selection");
                comboDeleteKeyframes.Items.Add("Whole Timeline");
                comboDeleteKeyframes.DropDownStyle = ComboBoxStyle.DropDownList;
                comboDeleteKeyframes.SelectedIndex = 0;
                comboDeleteKeyframes.Margin = new Padding(10, 6, 10, 5);
                comboDeleteKeyframes.Dock = DockStyle.Fill;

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

                animationModeCheckBox.Text = "At Markers during Video";
                animationModeCheckBox.Dock = DockStyle.Fill;
                animationModeCheckBox.Checked = false;
                animationModeCheckBox.TextAlign = ContentAlignment.MiddleLeft;
                animationModeCheckBox.Margin = new Padding(5, 0, 5, 0);
                animationModeCheckBox.FlatStyle = FlatStyle.Flat;
                animationModeCheckBox.Click += new EventHandler(this.AnimationModeCheckBox_Click);
                this.AnimationModeCheckBox_Click(animationModeCheckBox, EventArgs.Empty);

                compositingModeCheckBox.Text = "Use compositing";
                compositingModeCheckBox.Dock = DockStyle.Fill;
                compositingModeCheckBox.Checked = false;
                compositingModeCheckBox.TextAlign = ContentAlignment.TopLeft;
                compositingModeCheckBox.CheckAlign = ContentAlignment.TopLeft;
                compositingModeCheckBox.Margin = new Padding(25, 0, 5, 0);
                compositingModeCheckBox.FlatStyle = FlatStyle.Flat;
                compositingModeCheckBox.Click += new EventHandler(this.CompositingModeCheckBox_Click);
                this.CompositingModeCheckBox_Click(compositingModeCheckBox, EventArgs.Empty);
            }
            {
                //
                // rbStatic
                //
                rbStatic.Text = "static";
                rbStatic.Name = "Static";
                rbStatic.Dock = DockStyle.Fill;
                rbStatic.Click += new EventHandler(this.RadioButton_Click);
                //
                // rbUp
                //
                rbUp.Text = char.ConvertFromUtf32(11105);
                rbUp.Name = "Up";
                rbUp.Dock = DockStyle.Fill;
                rbUp.Click += new EventHandler(this.RadioButton_Click);
                //
                // rbUpRight
                //
                rbUpRight.Text = char.ConvertFromUtf32(11111);
                rbUpRight.Name = "UpRight";
                rbUpRight.Dock = DockStyle.Fill;
                rbUpRight.Click += new EventHandler(this.RadioButton_Click);
                //
                // rbRight
                //
                rbRight.Text = char.ConvertFromUtf32(11106);
                rbRight.Name = "Right";
                rbRight.Dock = DockStyle.Fill;
                rbRight.Click += new EventHandler(this.RadioButton_Click);
                //
                // rbDownRight
                //
                rbDownRight.Text = char.ConvertFromUtf32(11112);
                rbDownRight.Name = "DownRight";
                rbDownRight.Dock = DockStyle.Fill;
                rbDownRight.Click += new EventHandler(this.RadioButton_Click);
                //
                // rbDown
                //
                rbDown.Text = char.ConvertFromUtf32(11107);
                rbDown.Name = "Down";
                rbDown.Dock = DockStyle.Fill;
                rbDown.Click += new EventHandler(this.RadioButton_Click);
                //
                // rbDownLeft
                //
                rbDownLeft.Text = char.ConvertFromUtf32(11113);
                rbDownLeft.Name = "DownLeft";
                rbDownLeft.Dock = DockStyle.Fill;
                rbDownLeft.Click += new EventHandler(this.RadioButton_Click);
                //
                // rbLeft
                //
                rbLeft.Text = char.ConvertFromUtf32(11104);
                rbLeft.Name = "Left";
                rbLeft.Dock = DockStyle.Fill;
                rbLeft.Click += new EventHandler(this.RadioButton_Click);
                //
                // rbUpLeft
                //
                rbUpLeft.Text = char.ConvertFromUtf32(11110);
                rbUpLeft.Name = "UpLeft";
                rbUpLeft.Dock = DockStyle.Fill;
                rbUpLeft.Click += new EventHandler(this.RadioButton_Click);
                //
                // rbCenter
                //
                rbCenter.Text = char.ConvertFromUtf32(11044);
                rbCenter.Name = "Center";
                rbCenter.Dock = DockStyle.Fill;
                rbCenter.Click += new EventHandler(this.RadioButton_Click);

                radioButtons.Add(rbStatic);
                radioButtons.Add(rbUp);
                radioButtons.Add(rbUpRight);
                radioButtons.Add(rbRight);
                radioButtons.Add(rbDownRight);
                radioButtons.Add(rbDown);
                radioButtons.Add(rbDownLeft);
                radioButtons.Add(rbLeft);
                radioButtons.Add(rbUpLeft);
                radioButtons.Add(rbCenter);

                this.RadioButton_Click(rbCenter, EventArgs.Empty);
            }
            this.ColumnCount = 9;
            this.RowCount = 12;
            this.Padding = new Padding(5);

            //
            // TrackAnimatorGrid
            //
            this.Dock = DockStyle.Fill;
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 1F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 14F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 18F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            this.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 1F));

            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));

            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));

            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.Controls.Add(amplitudeLabel, 1, 1);
            this.SetColumnSpan(amplitudeLabel, 2);
            this.Controls.Add(movingSpeedLabel, 1, 2);
            this.SetColumnSpan(movingSpeedLabel, 2);
            this.Controls.Add(animationSpeedLabel, 1, 3);
            this.SetColumnSpan(animationSpeedLabel, 2);
            this.Controls.Add(amplitudeValueLabel, 3, 1);
            this.Controls.Add(movingSpeedValueLabel, 3, 2);
            this.Controls.Add(animationSpeedValueLabel, 3, 3);
            this.Controls.Add(amplitudeTrackBar, 4, 1);
            this.SetColumnSpan(amplitudeTrackBar, 2);
            this.Controls.Add(movingSpeedTrackBar, 4, 2);
            this.SetColumnSpan(movingSpeedTrackBar, 2);
            this.Controls.Add(animationSpeedTrackBar, 4, 3);
            this.SetColumnSpan(animationSpeedTrackBar, 2);
            this.Controls.Add(animationTypeListBox, 6, 1);
            this.SetColumnSpan(animationTypeListBox, 3);
            this.SetRowSpan(animationTypeListBox, 4);

            this.Controls.Add(labelAnimationTarget, 1, 6);
            this.SetColumnSpan(labelAnimationTarget, 2);
            this.SetRowSpan(labelAnimationTarget, 2);
            this.Controls.Add(comboAnimationTarget, 3, 6);
            this.SetColumnSpan(comboAnimationTarget, 2);
            this.SetRowSpan(comboAnimationTarget, 2);

            this.Controls.Add(animationModeLabel, 1, 4);
            this.SetColumnSpan(animationModeLabel, 2);
            this.Controls.Add(animationModeCheckBox, 3, 4);
            this.SetColumnSpan(animationModeCheckBox, 3);
            this.Controls.Add(compositingModeCheckBox, 6, 8);
            this.SetColumnSpan(compositingModeCheckBox, 3);
            this.SetRowSpan(compositingModeCheckBox, 2);
            this.Controls.Add(bAnimateTracks, 6, 6);
            this.SetColumnSpan(bAnimateTracks, 3);
            this.SetRowSpan(bAnimateTracks, 2);
            this.Controls.Add(separatorVertical, 5, 9);
            this.SetRowSpan(separatorVertical, 7);

            this.Controls.Add(sectionLabelAdvanced, 1, 8);
            this.SetColumnSpan(sectionLabelAdvanced, 4);

            this.SetRowSpan(sectionLabelAdvanced, 2);
            this.Controls.Add(labelAnimationStyle, 1, 10);
            this.SetColumnSpan(labelAnimationStyle, 2);
            this.Controls.Add(comboAnimationStyle, 3, 10);
            this.SetColumnSpan(comboAnimationStyle, 2);
            this.Controls.Add(labelCenterpoint, 1, 11);
            this.SetColumnSpan(labelCenterpoint, 2);
            this.Controls.Add(comboCenterpoint, 3, 11);
            this.SetColumnSpan(comboCenterpoint, 2);
            this.Controls.Add(labelTransition, 1, 12);
            this.SetColumnSpan(labelTransition, 2);
            this.Controls.Add(comboTransition, 3, 12);
            this.SetColumnSpan(comboTransition, 2);
            this.Controls.Add(sectionLabelDelete, 1, 13);
            this.SetColumnSpan(sectionLabelDelete, 4);
            this.Controls.Add(comboDeleteKeyframes, 1, 14);
            this.SetColumnSpan(comboDeleteKeyframes, 2);
            this.Controls.Add(bDeleteKeyframes, 3, 14);
            this.SetColumnSpan(bDeleteKeyframes, 2);

            this.Controls.Add(sectionLabelDirection, 6, 10);
            this.SetColumnSpan(sectionLabelDirection, 3);



            this.Controls.Add(rbUpLeft, 6, 11);
            this.Controls.Add(rbUp, 7, 11);
            this.Controls.Add(rbUpRight, 8, 11);
            this.Controls.Add(rbLeft, 6, 12);
            this.Controls.Add(rbCenter, 7, 12);
            this.Controls.Add(rbRight, 8, 12);
            this.Controls.Add(rbDownLeft, 6, 13);
            this.Controls.Add(rbDown, 7, 13);
            this.Controls.Add(rbDownRight, 8, 13);
            this.Controls.Add(rbStatic, 6, 14);
            this.SetColumnSpan(rbStatic, 3);
            this.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;

        }

        #region Eventhandler

        private void BDeleteKeyframes_Click(object sender, EventArgs e)
        {
            // The target combo picks the tracks as Animate Tracks would; index 0 of the delete
            // combo is "In Selection" and index 1 "Whole Timeline".
            using (new UndoBlock("Lanrotec Delete Keyframes"))
            {
                // The cast turns the combo's SelectedIndex into the enum, so the order of items in
                // comboAnimationTarget must match the order of the AnimationTarget values.
                TrackAnimator.DeleteKeyframes(
                    (TrackAnimator.AnimationTarget)this.comboAnimationTarget.SelectedIndex,
                    this.comboDeleteKeyframes.SelectedIndex == 0);
            }
        }

        private void BAnimateTracks_Click(object sender, EventArgs e)
        {

            // The direction is sent by enum name, for example "FromCenter". Each track bar value
            // is divided by 4.0, so a value of 6 becomes 1.5. The three combos are sent as raw
            // indexes.
            object[] animParameters = {
                        Enum.GetName(typeof(TrackAnimator.Direction), this.direction),
                        this.amplitudeTrackBar.Value / 4.0,
                        this.movingSpeedTrackBar.Value / 4.0,
                        this.animationSpeedTrackBar.Value / 4.0,
                        this.comboAnimationStyle.SelectedIndex,
                        this.comboTransition.SelectedIndex,
                        this.comboCenterpoint.SelectedIndex
                            };
            // The mode string comes from both Checked and Text. Unchecked gives "Cursor". Checked
            // with the text "At Markers in Loop" gives "Loop", and any other checked state gives
            // "Video".
            object[] animSettings = {
                        this.animationModeCheckBox.Checked ? ((this.animationModeCheckBox.Text == "At Markers in Loop") ? "Loop" : "Video") : "Cursor",
                        this.animationTypeListBox.SelectedIndex,
                        this.comboAnimationTarget.SelectedIndex,
                        this.compositingModeCheckBox.Checked
            };
            // Run executes inside the using block, so the UndoBlock is disposed after it returns
            // or throws. The block's name ends with the text of the selected animation type.
            using (new UndoBlock("Lanrotec Animation:" + this.animationTypeListBox.Text))
            {
                TrackAnimator.Run(animParameters, animSettings);
            }
        }


        private void AnimationSpeedTrackBar_ValueChanged(object sender, EventArgs e)
        {
            TrackBar t = sender as TrackBar;
            // The decimal division keeps fractions in the label: a value of 6 shows "1.5x" and 4
            // shows "1x". Like the other two handlers, this assumes the sender is a TrackBar.
            this.animationSpeedValueLabel.Text = ((decimal)t.Value / 4).ToString() + "x";
        }

        private void MovingSpeedTrackBar_ValueChanged(object sender, EventArgs e)
        {
            TrackBar t = sender as TrackBar;
            this.movingSpeedValueLabel.Text = ((decimal)t.Value / 4).ToString() + "x";
        }

        private void AmplitudeTrackBar_ValueChanged(object sender, EventArgs e)
        {
            TrackBar t = sender as TrackBar;
            this.amplitudeValueLabel.Text = ((decimal)t.Value / 4).ToString() + "x";
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox s = sender as CheckBox;
            if (s.Checked) { s.ForeColor = Global.TextColor(); }
            else s.ForeColor = Global.InactiveColor();
        }


        /// <summary>
        /// Checks only the button that was clicked, after clearing every button in radioButtons. It
        /// then maps the button's Name to a Direction. A Name not listed in the switch leaves
        /// direction unchanged.
        /// </summary>
        private void RadioButton_Click(object sender, EventArgs e)
        {
            RadioButton r = sender as RadioButton;
            foreach (RadioButton ra in this.radioButtons) { ra.Checked = false; }
            r.Checked = true;
            switch (r.Name)
            {
                case "Static":
                    this.direction = TrackAnimator.Direction.None;
                    break;
                case "Up":
                    this.direction = TrackAnimator.Direction.Up;
                    break;
                case "UpRight":
                    this.direction = TrackAnimator.Direction.UpRight;
                    break;
                case "Right":
                    this.direction = TrackAnimator.Direction.Right;
                    break;
                case "DownRight":
                    this.direction = TrackAnimator.Direction.DownRight;
                    break;
                case "Down":
                    this.direction = TrackAnimator.Direction.Down;
                    break;
                case "DownLeft":
                    this.direction = TrackAnimator.Direction.DownLeft;
                    break;
                case "Left":
                    this.direction = TrackAnimator.Direction.Left;
                    break;
                case "UpLeft":
                    this.direction = TrackAnimator.Direction.UpLeft;
                    break;
                case "Center":
                    this.direction = TrackAnimator.Direction.FromCenter;
                    break;
            }
        }

        /// <summary>
        /// The checkbox cycles through three states held in its Text: Cursor (unchecked), then Loop
        /// (checked), then Video (checked), then back to Cursor. Checked is set explicitly in each
        /// case, so Checked and Text always agree for BAnimateTracks_Click. The label beside it is
        /// recoloured to match.
        /// </summary>
        private void AnimationModeCheckBox_Click(object sender, EventArgs e)
        {
            CheckBox c = sender as CheckBox;
            switch (c.Text)
            {
                case "At Markers in Loop":
                    c.Text = "At Markers during Video";
                    c.Checked = true;
                    break;
                case "At Markers during Video":
                    c.Text = "At Current Cursor Location";
                    c.Checked = false;
                    break;
                case "At Current Cursor Location":
                    c.Text = "At Markers in Loop";
                    c.Checked = true;
                    break;
            }
            if (c.Checked) { c.ForeColor = Global.TextColor(); this.animationModeLabel.ForeColor = Global.TextColor(); }
            else { c.ForeColor = Global.ButtonColor(); this.animationModeLabel.ForeColor = Global.ButtonColor(); }


        }

        /// <summary>
        /// The checkbox toggles between two states held in its Text. Checked is true only when the
        /// text reads "Use compositing", which is the value BAnimateTracks_Click passes on.
        /// </summary>
        private void CompositingModeCheckBox_Click(object sender, EventArgs e)
        {
            CheckBox c = sender as CheckBox;
            switch (c.Text)
            {
                case "Use compositing":
                    c.Text = "Use AMT tracks";
                    c.Checked = false;
                    break;
                case "Use AMT tracks":
                    c.Text = "Use compositing";
                    c.Checked = true;
                    break;
            }
            if (c.Checked) { c.ForeColor = Global.TextColor();}
            else { c.ForeColor = Global.ButtonColor();}

        }
        #endregion


        #region HelperMethods
        /// <summary>
        /// Builds a scale from the event's first motion keyframe. The box width (TopRight.X minus
        /// TopLeft.X) is divided by projectSettings[0], and the height (BottomRight.Y minus
        /// TopRight.Y) by projectSettings[1]. For example, a width of 960 over 1920 gives an X
        /// scale of 0.5.
        /// </summary>
        public VideoMotionVertex getScaleVertexFromEvent(VideoEvent videoEvent, int[] projectSettings)
        {
            VideoMotionKeyframe videoMotionKeyframe = videoEvent.VideoMotion.Keyframes[0];

            float newScaleX = (float)((videoMotionKeyframe.TopRight.X - videoMotionKeyframe.TopLeft.X) / projectSettings[0]);
            float newScaleY = (float)((videoMotionKeyframe.BottomRight.Y - videoMotionKeyframe.TopRight.Y) / projectSettings[1]);
            VideoMotionVertex newScale = new VideoMotionVertex(newScaleX, newScaleY);
            return newScale;
        }
        /// <summary>
        /// Returns the number of markers placed before the cursor, minus one. For markers at 1s, 3s
        /// and 5s with the cursor at 4s it returns 1, and it returns -1 when no marker comes before
        /// the cursor. When the project has no markers at all, it first adds one at 1000 ms as a
        /// side effect.
        /// </summary>
        public int getMarkerBeforeCursorPosition(Vegas myVegas)
        {
            Project currentProject = Project.ActiveProject;
            Timecode myCursorPos = myVegas.Transport.CursorPosition;

            if (currentProject.Markers.Count == 0)
            {
                currentProject.Markers.Add(new Marker(Timecode.FromMilliseconds(1000)));
            }
            int i_markerAtCurPos = -1;
            foreach (Marker mark in currentProject.Markers)
            {
                // A strict comparison means a marker exactly at the cursor is not counted.
                if (mark.Position.CompareTo(myCursorPos) < 0) //Markerpos is before cursor
                {
                    i_markerAtCurPos++;
                }
            }
            return i_markerAtCurPos;
        }
        #endregion

        /// <summary>
        /// The constructor replaces this default, because its call with rbCenter sets FromCenter.
        /// </summary>
        ListBox animationTypeListBox;
        /// <summary>
        /// This field is read only by BAnimateTracks_Click, which sends its enum name.
        /// </summary>
        TrackAnimator.Direction direction = TrackAnimator.Direction.None;

        Button bAnimateTracks = new ThemedButton();
        Button bDeleteKeyframes = new ThemedButton();

        /// <summary>
        /// RadioButton_Click uses this list to uncheck all the direction buttons. A new direction
        /// button must be added here as well as to the switch.
        /// </summary>
        List<RadioButton> radioButtons = new List<RadioButton>();

        /// <summary>
        /// Its Text, not only its Checked value, carries the repeat mode that BAnimateTracks_Click
        /// reads.
        /// </summary>
        CheckBox animationModeCheckBox = new ThemedCheckBox();
        CheckBox compositingModeCheckBox = new ThemedCheckBox();
        ComboBox comboAnimationStyle = new ThemedComboBox();
        ComboBox comboAnimationTarget = new ThemedComboBox();
        ComboBox comboCenterpoint = new ThemedComboBox();
        ComboBox comboTransition = new ThemedComboBox();

        ComboBox comboDeleteKeyframes = new ThemedComboBox();

        Label amplitudeLabel = new ThemedLabel();
        Label amplitudeValueLabel = new ValueLabel();
        TrackBar amplitudeTrackBar = new ThemedTrackBar();

        Label movingSpeedLabel = new ThemedLabel();
        Label movingSpeedValueLabel = new ValueLabel();
        TrackBar movingSpeedTrackBar = new ThemedTrackBar();

        Label animationSpeedLabel = new ThemedLabel();
        Label animationSpeedValueLabel = new ValueLabel();
        TrackBar animationSpeedTrackBar = new ThemedTrackBar();
        Label animationModeLabel = new ThemedLabel();
        Label labelAnimationStyle = new ThemedLabel();

        Label labelAnimationTarget = new ThemedLabel();
        Label labelCenterpoint = new ThemedLabel();
        Label labelTransition = new ThemedLabel();
        Label separator = new ThemedLabel();
        Label separatorVertical = new ThemedLabel();

        Label sectionLabelDirection = new ThemedSectionLabel();
        Label sectionLabelAdvanced = new ThemedSectionLabel();
        Label sectionLabelDelete = new ThemedSectionLabel();

        RadioButton rbStatic = new ThemedButtonRadioButton();
        RadioButton rbUp = new ThemedButtonRadioButton();
        RadioButton rbUpRight = new ThemedButtonRadioButton();
        RadioButton rbRight = new ThemedButtonRadioButton();
        RadioButton rbDownRight = new ThemedButtonRadioButton();
        RadioButton rbDown = new ThemedButtonRadioButton();
        RadioButton rbDownLeft = new ThemedButtonRadioButton();
        RadioButton rbLeft = new ThemedButtonRadioButton();
        RadioButton rbUpLeft = new ThemedButtonRadioButton();
        RadioButton rbCenter = new ThemedButtonRadioButton();
    }
}
