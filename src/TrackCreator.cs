/*
 * Builds a muted, collapsed track group of colored tiles in the project, laid out in one of
 * several grid, brick, diamond, triangle or feature patterns. HandleInvoke stores the project, its
 * resolution and a border color in Global, reads a temporary form and packs its values into a
 * 14-slot object array. Run unpacks that array, clears the track selection and calls CreateTracks,
 * either once for the chosen pattern or once per requested grid preset, then shifts the tiles for
 * subtitle space and optional slot offsets. CreateTracks derives the cell scale and tile size from
 * the resolution, the dividers and the border, gets tile centers from GetGridPositions or
 * GetFeaturePositions, and adds one track per kept cell with motion, glow, a color event and mask
 * or corner effects. Global.Vegas and Global.ProjectSettings are shared state that must be set
 * before Run, which HandleInvoke does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ScriptPortal.Vegas;

namespace ZalvaRa
{
    /// <summary>
    /// Hosts the track-creator layout as a themed panel; the static members below do all the track
    /// building and need no instance of the panel.
    /// </summary>
    class TrackCreator : ThemedPanel
    {
        public TrackCreator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the panel with a FormTrackCreator table that is auto-sized and docked to fill the
        /// whole panel, and removes the panel's border.
        /// </summary>
        private void InitializeComponent()
        {
            TableLayoutPanel t_layout = new FormTrackCreator();

            t_layout.Location = new Point(0, 0);
            t_layout.Name = "TrackCreatorTable";
            t_layout.AutoSize = true;
            t_layout.Dock = DockStyle.Fill;
            this.Controls.Add(t_layout);
            this.BorderStyle = BorderStyle.None;
        }
        /// <summary>
        /// Records the Vegas instance, the border color and the project resolution in Global, which
        /// Run and CreateTracks read, then reads the temporary form and runs the build inside a
        /// single undo block, so all tracks created in one call are undone together.
        /// </summary>
        public void HandleInvoke(Vegas myVegas)
        {
            if (Global.Debug) { MessageBox.Show("You have invoked Track Creator"); }
            Global.Vegas = myVegas;
            // The border color is fully transparent black (alpha 0); the glow keyframes in
            // CreateTracks and SetParentTrackShadow copy these four channels.
            Global.BorderColor = Color.FromArgb(0, 0, 0, 0);
            // Index 0 is the width and index 1 the height; scale, positions and subtitle space
            // downstream all rely on this order.
            Global.ProjectSettings = new int[2] { myVegas.Project.Video.Width, myVegas.Project.Video.Height };
            // The slots follow the fixed order Run reads: shortcut flag, x and y dividers, border,
            // the Grid, GridDouble and GridTriple flags, subtitle space, pattern name, slot
            // invert, two slot offsets, corner name and solid-border flag.
            object[] parsedValues = new object[14];
            FormTrackCreator form = new FormTrackCreator();
            // The Form returned here is only disposed below; the values themselves are read from
            // the temporary text boxes of the FormTrackCreator.
            Form addForm = form.CreateForm(FormTrackCreator.WantsForm.All);
            // OK fills all 14 slots and builds the Grid from the four typed values. Cancel sets
            // only the shortcut flag, so Run returns and nothing is built.
            bool wantsForm = form.ParseTemporaryForm();
            if (wantsForm)
            {
                // A false shortcut flag lets Run continue past its early return.
                parsedValues[0] = false;
                // Dividers, border and subtitle space stay as text here; Run converts them with
                // Convert.ToInt32, so text that is not a number throws there and ends in Run's
                // catch block.
                parsedValues[1] = form.xTextBoxTemp.Text;
                parsedValues[2] = form.yTextBoxTemp.Text;
                parsedValues[3] = form.borderTextBoxTemp.Text;
                // Only the plain Grid preset flag is set, with the double and triple flags false,
                // so Run builds exactly one Grid group on this path.
                parsedValues[4] = true;
                parsedValues[5] = false;
                parsedValues[6] = false;
                parsedValues[7] = form.spaceForSubtitlesTextBoxTemp.Text;
                // Pattern and corner are passed as enum names because Run turns them back into
                // values with Enum.Parse.
                parsedValues[8] = Pattern.Grid.ToString();
                parsedValues[9] = false;
                // Zero offsets on both axes make Run skip the MoveTracks step.
                parsedValues[10] = 0;
                parsedValues[11] = 0;
                parsedValues[12] = Corner.Rectangle.ToString();
                parsedValues[13] = false;
            }
            else { parsedValues[0] = true; }
            // The form is disposed before any track is built; the values it supplied already sit
            // in parsedValues.
            addForm.Dispose();
            // Every track, effect and group created by Run falls inside this one undo block.
            using (UndoBlock undo = new UndoBlock("Lanrotec Create Tracks (shortcut)"))
                Run(parsedValues);
        }
        /// <summary>
        /// Unpacks the object array by position with Convert and Enum.Parse, so both strings and
        /// boxed values are accepted. Any exception, including a failed conversion, is caught at
        /// the end and reported in a message box, so the caller's undo block still closes normally.
        /// </summary>
        public static void Run(object[] parsedValues)
        {
            try
            {
                if (Global.Debug) { MessageBox.Show("Entered TrackCreator.Run()"); }

                // Reads the shared state set by HandleInvoke; Run does nothing useful unless
                // Global.Vegas and Global.ProjectSettings were filled first.
                int[] projectSettings = Global.ProjectSettings;
                Vegas myVegas = Global.Vegas;
                bool shortcut = Convert.ToBoolean(parsedValues[0]);
                // Returning here leaves the project untouched when the form was cancelled.
                if (shortcut) { return; }

                // Index 0 is the number of columns and index 1 the number of rows, matching the
                // width/height order of projectSettings.
                int[] divider = new int[] {
                    Convert.ToInt32(parsedValues[1]),
                    Convert.ToInt32(parsedValues[2])
                };
                int border = Convert.ToInt32(parsedValues[3]);
                bool wantsGridPreset = Convert.ToBoolean(parsedValues[4]);
                bool wantsGridDouble = Convert.ToBoolean(parsedValues[5]);
                bool wantsGridTriple = Convert.ToBoolean(parsedValues[6]);
                int spaceForSubtitles = Convert.ToInt32(parsedValues[7]);
                // Enum.Parse throws on a name that is not a Pattern member; the catch below
                // reports it.
                Pattern pattern = (Pattern)Enum.Parse(typeof(Pattern), Convert.ToString(parsedValues[8]));
                int[] slots = new int[2];
                bool slotsInvert = Convert.ToBoolean(parsedValues[9]);
                slots[0] = Convert.ToInt32(parsedValues[10]);
                slots[1] = Convert.ToInt32(parsedValues[11]);
                Corner corner = (Corner)Enum.Parse(typeof(Corner), Convert.ToString(parsedValues[12]));
                bool wantsSolidBorder = Convert.ToBoolean(parsedValues[13]);
                // The height left for tiles after reserving subtitle space: for example 1080 high
                // with 120 reserved leaves 960 for the slot scale.
                int[] projectSettingsForSubtitles = new int[] { projectSettings[0], projectSettings[1] - spaceForSubtitles };

                DeselectAllTracks(myVegas);
                if (Global.Debug) { MessageBox.Show("Deselected all tracks, calling CreateTracks()"); }

                // With none of the three grid flags set, the single pattern from slot 8 is built;
                // if that pattern is Grid, the nested check returns, so a plain Grid is built only
                // through the preset flag.
                if (!((wantsGridPreset) | (wantsGridDouble) | (wantsGridTriple)))
                {
                    if (pattern == Pattern.Grid) { return; }
                    // The returned group holds the buss track, the tile tracks and the separator
                    // track added by CreateTrackGroup.
                    TrackGroup trackGroup = CreateTracks(myVegas, projectSettings, divider, border, spaceForSubtitles, pattern, corner, wantsSolidBorder);
                    if (spaceForSubtitles > 0)
                    {
                        AdjustPositionForSubtitles(trackGroup, spaceForSubtitles);
                    }
                    // Slot offsets run only when at least one of the two is nonzero.
                    if ((slots[0] != 0) | (slots[1] != 0))
                    {
                        int[] secondaryDivider = new int[2];
                        // Holds every video track in the group, and MoveTracks shifts each of
                        // them.
                        List<VideoTrack> tracks = GetListFromTrackGroup(trackGroup);
                        // Inverting doubles the dividers, which halves the step per slot: on 1920
                        // wide with 4 columns the step is 480, inverted it is 240.
                        if (slotsInvert)
                        {
                            secondaryDivider[0] = divider[0] * 2;
                            secondaryDivider[1] = divider[1] * 2;
                        }
                        else
                        {
                            secondaryDivider[0] = divider[0];
                            secondaryDivider[1] = divider[1];
                        }
                        if (Global.Debug) { MessageBox.Show("Dividers are: " + secondaryDivider[0] + " and " + secondaryDivider[1]); }
                        // GetScale doubles diamond and triangle scales, and MoveTracks halves them
                        // again, so one slot is always a single cell of secondaryDivider; the
                        // reduced height keeps the vertical step equal to a tile row.
                        double[] scale = GetScale(projectSettingsForSubtitles, secondaryDivider, pattern);
                        MoveTracks(scale, pattern, tracks, slots);
                    }
                }
                // Each grid flag is checked on its own, so setting two or three of them builds
                // that many separate groups, one per pattern.
                if (wantsGridPreset)
                {
                    TrackGroup trackGroup = CreateTracks(myVegas, projectSettings, divider, border, spaceForSubtitles, Pattern.Grid, corner, wantsSolidBorder);
                    if (spaceForSubtitles > 0)
                    {
                        AdjustPositionForSubtitles(trackGroup, spaceForSubtitles);
                    }
                }
                if (wantsGridDouble)
                {
                    TrackGroup trackGroup = CreateTracks(myVegas, projectSettings, divider, border, spaceForSubtitles, Pattern.GridDouble, corner, wantsSolidBorder);
                    if (spaceForSubtitles > 0)
                    {
                        AdjustPositionForSubtitles(trackGroup, spaceForSubtitles);
                    }
                }
                if (wantsGridTriple)
                {
                    TrackGroup trackGroup = CreateTracks(myVegas, projectSettings, divider, border, spaceForSubtitles, Pattern.GridTriple, corner, wantsSolidBorder);
                    if (spaceForSubtitles > 0)
                    {
                        AdjustPositionForSubtitles(trackGroup, spaceForSubtitles);
                    }
                }
                // Leaves no track selected once every group is built.
                DeselectAllTracks(myVegas);
            }
            catch (Exception ex)
            {
                // Shows only the exception message; the stack trace is not displayed.
                MessageBox.Show("Catcher caught an Error. \n \nPlease inform me at: support@contact.example \n\n" + ex.Message);
            }
        }
// CreateTracks performs the resolution to event conversion for one kind of track, does the maths concerning resolution, grouping, track alignment etc.
        public static TrackGroup CreateTracks(Vegas myVegas, int[] projectSettings, int[] divider, int border, int spaceForSubtitles, Pattern pattern, Corner corner, bool wantsSolidBorder)
        {
            if (Global.Debug) { MessageBox.Show("Entered CreateTracks"); }

            // Grouping is 2 for GridDouble, 3 for GridTriple and 1 for every other pattern.
            int grouping = GetGrouping(pattern);
            int[] projectSettingsForSubtitles = new int[2];
            projectSettingsForSubtitles[0] = projectSettings[0];
            projectSettingsForSubtitles[1] = projectSettings[1] - spaceForSubtitles;
            double[] scale = new double[2];
            int i = 0;
            // A tile spans grouping cells on every axis whose divider is at least the grouping: on
            // 1920 wide with 4 columns, GridDouble gives 1920 / 4 * 2 = 960, but with a single
            // column (fewer than 2) the scale stays 1920.
            foreach (int div in divider)
            {
                if (div < grouping) { scale[i] = ((double)projectSettingsForSubtitles[i] / div); }
                else { scale[i] = ((double)projectSettingsForSubtitles[i] / div) * grouping; }
                i++;
            }

            double[] scaleGrouped;
            // Uses the full project height, not the height reduced for subtitles; 1920 by 1080
            // gives about 1.778.
            double aspectSettings = ((double)projectSettings[0] / projectSettings[1]);
            if (Global.Debug) { MessageBox.Show("Getting ScaleGroup and Size"); }
            // GetScaleGroup changes the scale array in place and returns the same array, doubling
            // it for the diamond and triangle patterns.
            scale = GetScaleGroup(scale, pattern);
            // scaleGrouped is the tile size after the border is taken off, or the feature area for
            // the feature patterns.
            scaleGrouped = GetSize(scale, border, divider, pattern);
            double aspectSize = (scaleGrouped[0] / scaleGrouped[1]);
            // The X and Y of this vertex scale the event below and divide the border on the
            // derived axis of the glow size.
            VideoMotionVertex scaleVertex = Global.GetScaleVertex(aspectSize, aspectSettings);
            string colorName = Convert.ToString(GetColorName(pattern));
            // An existing media of the pattern's color name is reused; GenerateColor runs only
            // when that lookup returns null.
            Media colorMedia = Global.GetColorMedia(colorName) ?? Global.GenerateColor(divider, pattern);
            if (Global.Debug) { MessageBox.Show("Entering GetPositions"); }
            // Positions are laid out inside the reduced height, centered on the frame;
            // AdjustPositionForSubtitles later lifts the tiles by half the reserved space.
            double[][] positions = GetPositions(projectSettingsForSubtitles, divider, pattern);
            if (Global.Debug) { MessageBox.Show("Got Positions. Amount X:" + positions[0].Length + " and amount Y:" + positions[1].Length); }
            string indexBase = pattern.ToString();
            if (Global.Debug) { MessageBox.Show("Got group name"); }
            // Names are sized to the actual number of positions, which can differ from the
            // dividers, for example divider + 1 for diamonds.
            string[] indexRows = CreateNamingSchemeRow(positions[1].Length);
            string[] indexColumns = CreateNamingSchemeColumn(positions[0].Length);
            // Both plugin nodes are looked up once and reused for every tile; the masking one is
            // found by unique ID and the soft-contrast one by name.
            PlugInNode maskingFX = myVegas.VideoFX.FindChildByUniqueID("{Svfx:com.vegascreativesoftware:bzmasking}");
            PlugInNode softContrastFX = myVegas.VideoFX.FindChildByName("VEGAS Soft Contrast");
            string name;
            VideoTrack track;
            VideoEvent trackEvent;
            int ui_index = 1;
            int track_count = 0;
            // TriangleGrid adds four tracks per cell, one for each triangle direction; every other
            // pattern adds one.
            int quantity = (pattern == Pattern.TriangleGrid) ? 4 : 1;
            double[] glowSize = new double[2];
            if (Global.Debug) { MessageBox.Show("Entering Loop"); }
            // The buss track is inserted at index 0 and read back from index 0 on the next line,
            // so tile tracks inserted from index 1 sit below it.
            myVegas.Project.Tracks.Add(new VideoTrack(Project.ActiveProject, 0, indexBase + " - Buss"));
            VideoTrack busTrack = myVegas.Project.Tracks[0] as VideoTrack;
            Global.SaveInfoToBussTrack(busTrack);
            // Column and row counts come from the position arrays and are also saved onto each
            // track.
            int columnCount = positions[0].Length;
            int rowCount = positions[1].Length;
            // Tracks are added row by row, left to right inside a row, each at the next index, so
            // track order in the project follows that order.
            for (int rows = 0; rows < rowCount; rows++)
            {
                for (int columns = 0; columns < columnCount; columns++)
                {
                    // Pattern-specific cells, such as the odd checkerboard squares of Brickwall,
                    // are skipped without adding a track and without advancing ui_index.
                    bool skip = GetInterlaceSkip(rows, columns, pattern);
                    if (skip) { continue; }
                    // Parity is 0 when the row plus the column is even, so it alternates like a
                    // checkerboard; the triangle rows and columns use it to flip the triangle
                    // direction.
                    int parity = ((rows % 2) + (columns % 2)) % 2;
                    if (Global.Debug && rows == 0 && columns == 0)
                    { MessageBox.Show("Passed switch. Attempting to create track"); }
                    for (int quantity_count = 0; quantity_count < quantity; quantity_count++)
                    {
                        // For a 3 by 3 Grid the first tile is named "Grid - TOP Left"; the four
                        // TriangleGrid copies of one cell share the same name.
                        name = indexBase + " - " + indexRows[rows] + " " + indexColumns[columns];
                        myVegas.Project.Tracks.Add(new VideoTrack(Project.ActiveProject, ui_index, name));
                        track_count++;
                        // The track is read back from the same index it was inserted at.
                        track = myVegas.Project.Tracks[ui_index] as VideoTrack;

                        // Nesting level 1 marks the tile tracks; AdjustPositionForSubtitles moves
                        // only tracks at this level.
                        track.CompositeNestingLevel = 1;
                        // Hold keyframes keep the position and size constant with no
                        // interpolation.
                        track.TrackMotion.MotionKeyframes[0].Type = VideoKeyframeType.Hold;
                        track.TrackMotion.MotionKeyframes[0].PositionX = positions[0][columns];
                        track.TrackMotion.MotionKeyframes[0].PositionY = positions[1][rows];

                        // The axis on which the tile is relatively wider decides the size, and the
                        // other axis follows the project aspect. A 960 by 540 tile on 1920 by 1080
                        // has the same aspect as the project, so the else branch runs: height 540,
                        // width 540 * 1.778 = 960.
                        if (aspectSize > aspectSettings)
                        {
                            track.TrackMotion.MotionKeyframes[0].Width = scaleGrouped[0];
                            track.TrackMotion.MotionKeyframes[0].Height = scaleGrouped[0] / aspectSettings;
                        }
                        else
                        {
                            track.TrackMotion.MotionKeyframes[0].Height = scaleGrouped[1];
                            track.TrackMotion.MotionKeyframes[0].Width = scaleGrouped[1] * aspectSettings;
                        }

                        //GlowTrack start
                        track.TrackMotion.GlowKeyframes[0].Blur = 0;
                        // Blur and intensity are zero, and the glow box is centered on the tile it
                        // belongs to.
                        track.TrackMotion.GlowKeyframes[0].Intensity = 0;
                        track.TrackMotion.GlowKeyframes[0].Color = new VideoColor(Global.BorderColor.R, Global.BorderColor.G, Global.BorderColor.B, Global.BorderColor.A);
                        track.TrackMotion.GlowKeyframes[0].PositionX = positions[0][columns];
                        track.TrackMotion.GlowKeyframes[0].PositionY = positions[1][rows];
                        // Saved after the tile's position is set, together with the grid size and
                        // this tile's column and row.
                        Global.SaveInfoToTrack(track, columnCount, rowCount, columns, rows, aspectSize);
                        // The glow is the tile size plus the border, doubled for TriangleGrid,
                        // with the border divided by the scaleVertex component on the derived
                        // axis. On the width branch, a tile 940 wide with a border of 20 gives a
                        // glow width of 960.
                        if (aspectSize > aspectSettings)
                        {
                            if (pattern == Pattern.TriangleGrid)
                            {
                                glowSize[0] = scaleGrouped[0] + (border * 2);
                                glowSize[1] = (scaleGrouped[0] / aspectSettings) + ((border * 2) / scaleVertex.Y);
                            }
                            else
                            {
                                glowSize[0] = scaleGrouped[0] + border;
                                glowSize[1] = (scaleGrouped[0] / aspectSettings) + (border / scaleVertex.Y);
                            }
                        }
                        else
                        {
                            if (pattern == Pattern.TriangleGrid)
                            {
                                glowSize[0] = (scaleGrouped[1] * aspectSettings) + ((border * 2) / scaleVertex.X);
                                glowSize[1] = scaleGrouped[1] + (border * 2);
                            }
                            else
                            {
                                glowSize[0] = (scaleGrouped[1] * aspectSettings) + (border / scaleVertex.X);
                                glowSize[1] = scaleGrouped[1] + border;
                            }
                        }
                        track.TrackMotion.GlowKeyframes[0].Width = glowSize[0];
                        track.TrackMotion.GlowKeyframes[0].Height = glowSize[1];
                        // The glow box is enabled only when a solid border was requested; its size
                        // and position are set either way.
                        track.TrackMotion.GlowEnabled = wantsSolidBorder;

                        // Every tile carries a one-second event starting at zero.
                        trackEvent = track.AddVideoEvent(Timecode.FromMilliseconds(0), Timecode.FromMilliseconds(1000));
                        // Uses the first video stream of the color media as the event's picture.
                        Take take = trackEvent.AddTake(colorMedia.GetVideoStreamByIndex(0));
                        trackEvent.VideoMotion.Keyframes[0].Type = VideoKeyframeType.Hold;
                        trackEvent.VideoMotion.Keyframes[0].ScaleBy(scaleVertex);
                        if (Global.Debug && rows == 0 && columns == 0)
                        { MessageBox.Show("Created Track, attempting to add beziers"); }

                        string preset;
                        Effect effect;
                        // Chooses a mask for the pattern; the preset name is also saved on the
                        // track below.
                        switch (pattern)
                        {
                            case Pattern.TriangleGrid:
                                effect = trackEvent.Effects.AddEffect(maskingFX);
                                // The four copies of a TriangleGrid cell get the top, right,
                                // bottom and left masks in that order, and each glow box moves
                                // toward its triangle by border * 3 / 5 in integer arithmetic: a
                                // border of 20 moves it 12, a border of 4 moves it 2.
                                if (quantity_count == 0)
                                {
                                    preset = "AMT_triangleTop";
                                    effect.Preset = preset;
                                    track.TrackMotion.GlowKeyframes[0].PositionY -= (border * 3 / 5);
                                }
                                else if (quantity_count == 1)
                                {
                                    preset = "AMT_triangleRight";
                                    effect.Preset = preset;
                                    track.TrackMotion.GlowKeyframes[0].PositionX -= (border * 3 / 5);
                                }
                                else if (quantity_count == 2)
                                {
                                    preset = "AMT_triangleBottom";
                                    effect.Preset = preset;
                                    track.TrackMotion.GlowKeyframes[0].PositionY += (border * 3 / 5);
                                }
                                else if (quantity_count == 3)
                                {
                                    preset = "AMT_triangleLeft";
                                    effect.Preset = preset;
                                    track.TrackMotion.GlowKeyframes[0].PositionX += (border * 3 / 5);
                                }
                                else
                                {
                                    // quantity is 4 for TriangleGrid, so quantity_count only takes
                                    // the values 0 to 3 handled above.
                                    MessageBox.Show("This can't happen. Reached end of iteration of Triangle Grid.");
                                    preset = null;
                                    effect = null;
                                    break;
                                }
                                break;
                            case Pattern.TriangleRows:
                                effect = trackEvent.Effects.AddEffect(maskingFX);
                                // On the checkerboard, even-parity cells take the large top
                                // triangle and odd-parity cells the large bottom one.
                                if (parity == 0)
                                {
                                    preset = "AMT_triangleLargeTop";
                                    effect.Preset = preset;
                                }
                                else
                                {
                                    preset = "AMT_triangleLargeBottom";
                                    effect.Preset = preset;
                                }
                                break;
                            case Pattern.TriangleColumns:
                                effect = trackEvent.Effects.AddEffect(maskingFX);
                                // Even-parity cells take the left triangle and odd-parity cells
                                // the right one, matching the TriangleRows case.
                                if (parity == 0)
                                {
                                    preset = "AMT_trianglelargeLeft";
                                    effect.Preset = preset;
                                }
                                else
                                {
                                    preset = "AMT_triangleLargeRight";
                                    effect.Preset = preset;
                                }
                                break;
                            // Both diamond grids use the same diamond mask; they differ only in
                            // which cells GetInterlaceSkip keeps.
                            case Pattern.DiamondGrid:
                            case Pattern.DiamondGrid2:
                                effect = trackEvent.Effects.AddEffect(maskingFX);
                                preset = "AMT_diamond";
                                effect.Preset = preset;
                                break;
                            case Pattern.DiamondBorderGrid:
                            case Pattern.DiamondFeature:
                                // The mask depends on whether the tile sits on a corner, an edge
                                // or in the interior of the position grid.
                                effect = trackEvent.Effects.AddEffect(maskingFX);
                                preset = GetDiamondBorderGridPreset(columns, rows, positions);
                                effect.Preset = preset;
                                break;
                            // Grid, the grouped grids, the brickwalls and the rectangular feature
                            // patterns get no mask.
                            default:
                                preset = null;
                                effect = null;
                                break;
                        }
                        // Effect data is saved only when a mask was actually added.
                        if (!(preset is null))
                        {
                            Global.SaveEffectDataToTrack(track, effect.PlugIn.UniqueID, preset);
                        }
                        // Corner effects are added after the pattern mask, so they follow it in
                        // the event's effect chain; Rectangle adds nothing.
                        switch (corner)
                        {
                            case Corner.Rectangle:
                                break;
                            case Corner.Round:
                                effect = trackEvent.Effects.AddEffect(softContrastFX);
                                effect.Preset = "AMT_roundedEdgesSmall";
                                Global.SaveEffectDataToTrack(track, effect.PlugIn.UniqueID, "AMT_roundedEdgesSmall");
                                break;
                            case Corner.Rounder:
                                effect = trackEvent.Effects.AddEffect(softContrastFX);
                                effect.Preset = "AMT_roundedEdgesMedium";
                                Global.SaveEffectDataToTrack(track, effect.PlugIn.UniqueID, "AMT_roundedEdgesMedium");
                                break;
                            case Corner.Roundest:
                                effect = trackEvent.Effects.AddEffect(softContrastFX);
                                effect.Preset = "AMT_roundedEdgesLarge";
                                Global.SaveEffectDataToTrack(track, effect.PlugIn.UniqueID, "AMT_roundedEdgesLarge");
                                break;
                            // Oval is added with the masking plugin, not the soft-contrast one
                            // used for the rounded corners.
                            case Corner.Oval:  //Oval is a Mask, needs to be chained before border
                                effect = trackEvent.Effects.AddEffect(maskingFX);
                                effect.Preset = "AMT_oval";
                                Global.SaveEffectDataToTrack(track, effect.PlugIn.UniqueID, "AMT_oval");
                                break;
                        }
                        take.Name = indexBase + " Crop Template";
                        // ui_index starts at 1 and grows with every track added, so it always
                        // equals track_count + 1.
                        ui_index++;
                    }
                }
            }
            // Groups the buss track and the tiles just created; track_count tells CreateTrackGroup
            // how many display indexes to select.
            TrackGroup newTrackGroup = CreateTrackGroup(myVegas, divider, pattern, track_count);
            DeselectAllTracks(myVegas);
            return newTrackGroup;
        }
// Creates an array with names for the rows. Meaning tracks arranged vertically.
        public static string[] CreateNamingSchemeRow(int y_divider)
        {
            // The array is sized to the row count, so its length always matches the rows of
            // positions.
            string[] indexRows = new string[y_divider];
            char letter = 'A';
            // More than three rows get letters in order: five rows are named A to E.
            if (y_divider > 3)
            {
                for (int rows = 0; rows < y_divider; rows++)
                {
                    indexRows[rows] = Convert.ToString(letter);
                    letter++;
                }
            }
            else if (y_divider == 3)
            {
                indexRows[0] = "TOP";
                indexRows[1] = "MID";
                indexRows[2] = "BOT";
            }
            else if (y_divider == 2)
            {
                indexRows[0] = "TOP";
                indexRows[1] = "BOT";
            }
            else if (y_divider == 1)
            {
                // A single row is named LONG.
                indexRows[0] = "LONG";
            }
            else { MessageBox.Show("Error, negative value for rows."); }
            return indexRows;
        }
// Creates an array with names for the columns. Meaning tracks arranged horizontally.
        public static string[] CreateNamingSchemeColumn(int x_divider)
        {
            string[] indexColumns = new string[x_divider];
            // More than five columns are numbered from 1: seven columns become "1" to "7".
            if (x_divider > 5)
            {
                for (int columns = 0; columns < x_divider; columns++)
                {
                    indexColumns[columns] = Convert.ToString(columns + 1);
                }
            }
            else if (x_divider == 5)
            {
                indexColumns[0] = "LL";
                indexColumns[1] = "CL";
                indexColumns[2] = "C";
                indexColumns[3] = "CR";
                indexColumns[4] = "RR";
            }
            else if (x_divider == 4)
            {
                indexColumns[0] = "LL";
                indexColumns[1] = "CL";
                indexColumns[2] = "CR";
                indexColumns[3] = "RR";
            }
            else if (x_divider == 3)
            {
                indexColumns[0] = "Left";
                indexColumns[1] = "Center";
                indexColumns[2] = "Right";
            }
            else if (x_divider == 2)
            {
                indexColumns[0] = "Left Half";
                indexColumns[1] = "Right Half";
            }
            else if (x_divider == 1)
            {
                // A single column is named stretched.
                indexColumns[0] = "stretched";
            }
            else { MessageBox.Show("Error, negative value for rows."); }
            return indexColumns;
        }
// Removes selection from all tracks of the project.
        public static void DeselectAllTracks(Vegas myVegas)
        {
            // Clears the selection on every track in the project, audio tracks included.
            foreach (Track track in myVegas.Project.Tracks)
            {
                track.Selected = false;
            }
        }
// Creates a trackgroup for all the tracks created by a function of trackcreator. By adding an empty track and using it as a separator.
        public static TrackGroup CreateTrackGroup(Vegas myVegas, int[] divider, Pattern pattern, int amount)
        {
            // The pattern name becomes the tail of the group name.
            string indexGroup = Convert.ToString(pattern);

            foreach (Track track in myVegas.Project.Tracks)
            {
                // Selects every track whose display index is at most amount + 1 and deselects all
                // others, overriding any earlier selection; with 9 tiles, indexes up to 10 are
                // selected.
                if (track.DisplayIndex <= amount + 1) { track.Selected = true; }
                else { track.Selected = false; }
            }
            // The separator track is inserted at index 0 after the selection is set, then the
            // selected tracks are grouped.
            myVegas.Project.Tracks.Add(new VideoTrack(Project.ActiveProject, 0, " - - - - - - "));
            TrackGroup trackGroup = myVegas.Project.GroupSelectedTracks();
            // A 4 by 3 Grid group is named "4 by 3 - Grid".
            trackGroup.Name = (Convert.ToString(divider[0]) + " by " + Convert.ToString(divider[1]) + " - " + indexGroup);
            // Muting and collapsing keep the template tiles out of the render and fold them in the
            // track list.
            trackGroup.Mute = true;
            trackGroup.CollapseTrackGroup();
            return trackGroup;
        }
// Collects the video tracks of a track group.
        public static List<VideoTrack> GetListFromTrackGroup(TrackGroup trackGroup)
        {
            List<VideoTrack> list = new List<VideoTrack>();
            foreach (Track track in trackGroup)
            {
                // Only video tracks are collected; the cast matches because IsVideo was checked
                // first.
                if (track.IsVideo())
                {
                    list.Add(track as VideoTrack);
                }
            }
            return list;
        }
// Calculates the amount of grouping to be used. In essence (inverse) amount of tracks per track group
        public static int GetGrouping(Pattern pattern)
        {
            // Every pattern other than GridDouble and GridTriple keeps grouping 1.
            int grouping = 1;
            switch (pattern)
            {
                case Pattern.GridDouble:
                    grouping = 2;
                    break;
                case Pattern.GridTriple:
                    grouping = 3;
                    break;
            }
            return grouping;
        }
// Gives the shift per axis for grouped patterns: grouping - 1 where the divider is at least the grouping, otherwise 0.
        public static int[] GetGroupingShifter(int[] divider, int grouping)
        {
            int[] shifter = new int[2];
            int i = 0;
            foreach (int div in divider)
            {
                // GridDouble with dividers 4 by 1 gives a shifter of [1, 0], because the single
                // row is smaller than the grouping.
                if (div >= grouping) { shifter[i] = grouping - 1; }
                else { shifter[i] = 0; }
                i++;
            }
            return shifter;
        }
// chooses the correct algorithm to calculate the positions. Needed to avoid position miscalculation of tracks not arranged in a grid.
        public static double[][] GetPositions(int[] projectSettingsSubtitles, int[] divider, Pattern pattern)
        {
            switch (pattern)
            {
                case Pattern.Grid:
                case Pattern.GridDouble:
                case Pattern.GridTriple:
                case Pattern.Brickwall:
                case Pattern.Brickwall2:
                case Pattern.DiamondGrid:
                case Pattern.DiamondGrid2:
                case Pattern.DiamondBorderGrid:
                case Pattern.TriangleGrid:
                case Pattern.TriangleRows:
                case Pattern.TriangleColumns:
                    // The grid-based patterns lay out as rows and columns on the whole frame.
                    return GetGridPositions(projectSettingsSubtitles, divider, pattern);
                case Pattern.FeatureAuto:
                case Pattern.FeatureGrid:
                case Pattern.FeatureHSplit:
                case Pattern.FeatureVSplit:
                case Pattern.DiamondFeature:
                    // The feature patterns place a few tiles around the center and return early
                    // for FeatureAuto.
                    return GetFeaturePositions(projectSettingsSubtitles, divider, pattern);
                default:
                    MessageBox.Show("Landed at the end of GetPositions without picking one. This should not happen");
                    return null;
            }
        }
// Calculates the positions of all grid-based patterns from the scale and the dividers.
        public static double[][] GetGridPositions(int[] projectSettings, int[] divider, Pattern pattern)
        {
            // Scale here is a single cell of the frame, not multiplied by the grouping, so grouped
            // tiles step one cell at a time and overlap.
            int grouping = GetGrouping(pattern);
            int[] shifter = GetGroupingShifter(divider, grouping);
            double[] scale = GetScale(projectSettings, divider, pattern);
            double[][] positions = new double[2][];
            switch (pattern)
            {
                case Pattern.Grid:
                case Pattern.GridDouble:
                case Pattern.GridTriple:
                    // Grouped grids have fewer positions than cells: GridDouble with 4 columns has
                    // 4 - 1 = 3 tile centers.
                    positions[0] = new double[divider[0] - shifter[0]];
                    positions[1] = new double[divider[1] - shifter[1]];
                    break;
                case Pattern.TriangleGrid:
                    // TriangleGrid uses half the divider rounded up, since each cell holds four
                    // triangles: 5 columns give 3 positions.
                    positions[0] = new double[((divider[0] / 2) + (divider[0] % 2))];
                    positions[1] = new double[((divider[1] / 2) + (divider[1] % 2))];
                    break;
                case Pattern.DiamondGrid:
                case Pattern.DiamondGrid2:
                    // Diamonds have one position more than the divider, from the left edge through
                    // the right edge.
                    positions[0] = new double[((divider[0]) + 1)];
                    positions[1] = new double[((divider[1]) + 1)];
                    break;
                case Pattern.Brickwall2:
                    // Brickwall2 uses 2n + 1 positions on both axes, half-cell steps from edge to
                    // edge.
                    positions[0] = new double[((divider[0] * 2) + 1)];
                    positions[1] = new double[((divider[1] * 2) + 1)];
                    break;
                case Pattern.DiamondBorderGrid:
                    // DiamondBorderGrid has one position fewer than the divider, the joints
                    // between cells.
                    positions[0] = new double[divider[0] - 1];
                    positions[1] = new double[divider[1] - 1];
                    break;
                case Pattern.Brickwall:
                    // Brickwall uses half-cell steps across (2n + 1 positions) but whole rows down
                    // (n positions).
                    positions[0] = new double[((divider[0] * 2) + 1)];
                    positions[1] = new double[divider[1]];
                    break;
                case Pattern.TriangleRows:
                    // TriangleRows has n + 1 half steps across and half the rows rounded up down;
                    // TriangleColumns is the same with the axes swapped.
                    positions[0] = new double[divider[0] + 1];
                    positions[1] = new double[(divider[1] / 2) + (divider[1] % 2)];
                    break;
                case Pattern.TriangleColumns:
                    positions[0] = new double[(divider[0] / 2) + (divider[0] % 2)];
                    positions[1] = new double[divider[1] + 1];
                    break;
            }
            switch (pattern)
            {
                case Pattern.Grid:
                case Pattern.GridDouble:
                case Pattern.GridTriple:
                case Pattern.TriangleGrid:
                    // The origin is the frame center, x grows to the right and y upward. For a
                    // 1920-wide Grid with 4 columns the scale is 480, so x runs -720, -240, 240,
                    // 720; for GridDouble the shift gives -480, 0, 480, the centers of tiles two
                    // cells wide.
                    positions[0][0] = (scale[0] / 2) - (projectSettings[0] / 2) + shifter[0] * scale[0] / 2;
                    for (int positionRight = 1; positionRight < positions[0].Length; positionRight++)
                    {
                        positions[0][positionRight] = positions[0][positionRight - 1] + scale[0];
                    }
                    // The top row sits half a cell below the top edge, and later rows move down
                    // one cell each: 1080 high with 3 rows gives 360, 0, -360.
                    positions[1][0] = (projectSettings[1] / 2) - (scale[1] / 2) - shifter[1] * scale[1] / 2;
                    for (int positionBottom = 1; positionBottom < positions[1].Length; positionBottom++)
                    {
                        positions[1][positionBottom] = positions[1][positionBottom - 1] - scale[1];
                    }
                    break;
                case Pattern.Brickwall2:
                case Pattern.DiamondGrid:
                case Pattern.DiamondGrid2:
                    // These patterns start at the left and top edges and step half of the scale;
                    // for diamonds the scale is doubled, so on 1920 with 4 columns the steps are
                    // 480 from -960 to 960.
                    positions[0][0] = -(projectSettings[0] / 2);
                    for (int positionRight = 1; positionRight < positions[0].Length; positionRight++)
                    {
                        positions[0][positionRight] = positions[0][positionRight - 1] + (scale[0] / 2);
                    }
                    positions[1][0] = (projectSettings[1] / 2);
                    for (int positionBottom = 1; positionBottom < positions[1].Length; positionBottom++)
                    {
                        positions[1][positionBottom] = positions[1][positionBottom - 1] - (scale[1] / 2);
                    }
                    break;
                case Pattern.DiamondBorderGrid:
                    // With a doubled scale of 960, border diamonds start at -960 + 480 = -480 and
                    // step 480: for 4 columns that is -480, 0, 480.
                    positions[0][0] = (scale[0] / 2) - (projectSettings[0] / 2);
                    for (int positionRight = 1; positionRight < positions[0].Length; positionRight++)
                    {
                        positions[0][positionRight] = positions[0][positionRight - 1] + (scale[0] / 2);
                    }
                    positions[1][0] = (projectSettings[1] / 2) - (scale[1] / 2);
                    for (int positionBottom = 1; positionBottom < positions[1].Length; positionBottom++)
                    {
                        positions[1][positionBottom] = positions[1][positionBottom - 1] - (scale[1] / 2);
                    }
                    break;
                case Pattern.Brickwall:
                case Pattern.TriangleRows:
                    // Brickwall steps half a cell across from the left edge and a full cell down
                    // from half a cell below the top; GetInterlaceSkip then drops every other
                    // cell, so alternate rows come out offset.
                    positions[0][0] = -(projectSettings[0] / 2);
                    for (int positionRight = 1; positionRight < positions[0].Length; positionRight++)
                    {
                        positions[0][positionRight] = positions[0][positionRight - 1] + (scale[0] / 2);
                    }
                    positions[1][0] = (projectSettings[1] / 2) - (scale[1] / 2);
                    for (int positionBottom = 1; positionBottom < positions[1].Length; positionBottom++)
                    {
                        positions[1][positionBottom] = positions[1][positionBottom - 1] - scale[1];
                    }
                    break;
                case Pattern.TriangleColumns:
                    // TriangleColumns steps full cells across from half a cell in, and half steps
                    // down from the top edge.
                    positions[0][0] = (scale[0] / 2) - (projectSettings[0] / 2);
                    for (int positionRight = 1; positionRight < positions[0].Length; positionRight++)
                    {
                        positions[0][positionRight] = positions[0][positionRight - 1] + scale[0];
                    }
                    positions[1][0] = (projectSettings[1] / 2);
                    for (int positionBottom = 1; positionBottom < positions[1].Length; positionBottom++)
                    {
                        positions[1][positionBottom] = positions[1][positionBottom - 1] - (scale[1] / 2);
                    }
                    break;
                default:
                    // Reached only by patterns not listed here, which GetPositions never sends;
                    // the inner array is null.
                    return new double[1][];
            }
            return positions;
        }
// Calculates positions for the user-definable patterns.
        public static double[][] GetFeaturePositions(int[] projectSettings, int[] divider, Pattern pattern)
        {
            // The cell scale, from which GetFeatureSize derives the feature area.
            double[] scale = GetScale(projectSettings, divider, pattern);
            double[] size;
            double[][] positions = new double[2][];
            switch (pattern)
            {
                case Pattern.FeatureAuto:
                    // FeatureAuto has a single tile at the center.
                    positions[0] = new double[1];
                    positions[1] = new double[1];
                    positions[0][0] = 0;
                    positions[1][0] = 0;
                    return positions;
                case Pattern.FeatureGrid:
                case Pattern.FeatureHSplit:
                case Pattern.FeatureVSplit:
                    size = GetFeatureSize(divider, scale);
                    // HSplit keeps one column and two rows, VSplit two columns and one row, and
                    // FeatureGrid two of each.
                    positions[0] = (pattern == Pattern.FeatureHSplit) ? new double[1] : new double[2];
                    positions[1] = (pattern == Pattern.FeatureVSplit) ? new double[1] : new double[2];
                    if (pattern == Pattern.FeatureGrid)
                    {
                        // Tiles sit a quarter of the feature area from the center: dividers 8 by 6
                        // on 1920 by 1080 give a 1440 by 720 area and positions at ±360 and ±180.
                        positions[0][0] = -size[0] / 4;
                        positions[1][0] = size[1] / 4;
                        positions[0][1] = size[0] / 4;
                        positions[1][1] = -size[1] / 4;
                        return positions;
                    }
                    else if (pattern == Pattern.FeatureHSplit)
                    {
                        positions[0][0] = 0;
                        positions[1][0] = size[1] / 4;
                        positions[1][1] = -size[1] / 4;
                        return positions;
                    }
                    else if (pattern == Pattern.FeatureVSplit)
                    {
                        positions[0][0] = -size[0] / 4;
                        positions[0][1] = size[0] / 4;
                        positions[1][0] = 0;
                        return positions;
                    }
                    else
                    {
                        // The enclosing case admits only these three patterns, so this branch is
                        // not reached from it.
                        MessageBox.Show("This can't happen. case Feature is broken in GetPositions");
                        positions = new double[1][];
                        return positions;
                    }
                case Pattern.DiamondFeature:
                    size = GetFeatureSize(divider, scale);
                    // A 3 by 3 set of positions; GetInterlaceSkip keeps only even-parity cells,
                    // leaving the four corners and the center, five tiles in all.
                    positions[0] = new double[3];
                    positions[1] = new double[3];
                    positions[0][0] = -size[0] / 4;
                    positions[1][0] = size[1] / 4;
                    positions[0][1] = 0;
                    positions[1][1] = 0;
                    positions[0][2] = size[0] / 4;
                    positions[1][2] = -size[1] / 4;
                    return positions;
                // For other patterns both inner arrays stay null.
                default: return positions;
            }
        }
// Get the base scale. Accounts for all the oddballs of the diamond and triangle patterns
        public static double[] GetScale(int[] projectSettings, int[] divider, Pattern pattern)
        {
            double[] scale = new double[2];
            // The cast to double keeps fractions: 1920 / 7 is about 274.29, not 274.
            scale[0] = (double)projectSettings[0] / divider[0];
            scale[1] = (double)projectSettings[1] / divider[1];
            if ((pattern == Pattern.DiamondGrid) | (pattern == Pattern.DiamondGrid2) | (pattern == Pattern.DiamondBorderGrid) | (pattern == Pattern.TriangleGrid) | (pattern == Pattern.TriangleColumns) | (pattern == Pattern.TriangleRows))
            {
                // Diamond and triangle tiles cover two cells per axis: 1920 with 4 columns gives
                // 960.
                scale[0] *= 2;
                scale[1] *= 2;
            }
            return scale;
        }
// Returns true if a track should not be generated. This is the easiest way to manage a grid with multiple varieties.
        public static bool GetInterlaceSkip(int rows, int columns, Pattern pattern)
        {
            // Parity is 0 when the row plus the column is even.
            int parity = ((rows % 2) + (columns % 2)) % 2;
            bool skip = false;
            switch (pattern)
            {
                case Pattern.Brickwall:
                case Pattern.DiamondGrid2:
                case Pattern.DiamondBorderGrid:
                case Pattern.DiamondFeature:
                    // These patterns keep only the even checkerboard cells and skip the odd ones.
                    skip = parity != 0;
                    break;
                case Pattern.DiamondGrid:
                    // DiamondGrid keeps the odd checkerboard cells, the opposite of DiamondGrid2.
                    skip = parity != 1;
                    break;
                case Pattern.Brickwall2:
                    // Brickwall2 skips every odd row whole; in even rows the parity uses the row
                    // divided by 2, so row 0 keeps even columns, row 2 keeps odd columns, row 4
                    // even columns again, which staggers the bricks.
                    if (rows % 2 == 1)
                    {
                        return true;
                    }
                    parity = ((rows / 2 % 2) + (columns % 2)) % 2;
                    skip = parity != 0;
                    break;
            }
            return skip;
        }
// Based on the scale of a single track, it gives the scale of a group of multiple tracks. Accounts for triangle and diamond.
        public static double[] GetScaleGroup(double[] scaleGrouped, Pattern pattern)
        {
            // The array passed in is changed in place and returned; the diamond, triangle and
            // diamond-border patterns double both axes and the rest stay as they are.
            if (pattern == Pattern.DiamondGrid | pattern == Pattern.DiamondGrid2)
            {
                scaleGrouped[0] *= 2;
                scaleGrouped[1] *= 2;
            }
            else if (pattern == Pattern.TriangleGrid | pattern == Pattern.TriangleRows | pattern == Pattern.TriangleColumns | pattern == Pattern.DiamondBorderGrid)
            {
                scaleGrouped[0] *= 2;
                scaleGrouped[1] *= 2;
            }
            return scaleGrouped;
        }
// Works *on* the grouped scale. Performs border subtraction + algorithm for diamond, triangle and feature patterns.
        public static double[] GetSize(double[] scaleGrouped, int border, int[] divider, Pattern pattern)
        {
            double[] size = new double[2];
            // The tile aspect before the border is taken off decides how the border splits between
            // the axes of a diamond.
            double aspectSize = (scaleGrouped[0] / scaleGrouped[1]);
            if (pattern == Pattern.DiamondGrid | pattern == Pattern.DiamondGrid2)
            {
                // A diamond's border is weighted by the square root of the aspect: at an aspect of
                // 4, the width loses 2 * border and the height border / 2.
                size[0] = scaleGrouped[0] - border * Math.Sqrt(aspectSize);
                size[1] = scaleGrouped[1] - border / Math.Sqrt(aspectSize);
            }
            else if (pattern == Pattern.TriangleGrid | pattern == Pattern.TriangleRows | pattern == Pattern.TriangleColumns | pattern == Pattern.DiamondBorderGrid)
            {
                // Triangles and border diamonds take the plain border off each axis of the doubled
                // scale.
                size[0] = scaleGrouped[0] - border;
                size[1] = scaleGrouped[1] - border;
            }
            else if (pattern == Pattern.FeatureAuto)
            {
                // FeatureAuto uses the whole feature area minus the border, as one large tile.
                double[] buffer = GetFeatureSize(divider, scaleGrouped);
                size[0] = buffer[0] - border;
                size[1] = buffer[1] - border;
            }
            else if (pattern == Pattern.FeatureGrid | pattern == Pattern.DiamondFeature)
            {
                double[] buffer = GetFeatureSize(divider, scaleGrouped);
                // FeatureGrid and DiamondFeature split the feature area in half on both axes
                // before the border is taken off.
                size[0] = (buffer[0] / 2) - border;
                size[1] = (buffer[1] / 2) - border;
            }
            else if (pattern == Pattern.FeatureHSplit)
            {
                // HSplit keeps the full width and halves the height; VSplit below does the
                // reverse.
                double[] buffer = GetFeatureSize(divider, scaleGrouped);
                size[0] = buffer[0] - border;
                size[1] = (buffer[1] / 2) - border;
            }
            else if (pattern == Pattern.FeatureVSplit)
            {
                    double[] buffer = GetFeatureSize(divider, scaleGrouped);
                    size[0] = (buffer[0] / 2) - border;
                    size[1] = (buffer[1]) - border;
            }
            else
            {
                // Grid, the grouped grids and the brickwalls subtract the border from the grouped
                // cell scale.
                size[0] = (scaleGrouped[0] - border);
                size[1] = (scaleGrouped[1] - border);
            }
            return size;
        }
// A function to handle the space occupied by a feature, factoring in that the feature should make up at least 50% vert. and hor. Just messy arithmetic
        public static double[] GetFeatureSize(int[] divider, double[] scale)
        {
            double[] size;
            int[] modifier = new int[2];
            int i = 0;
            foreach (int div in divider)
            {
                // Dividers below 10 trim one cell from each side, 10 or more trim two.
                modifier[i] = (div < 10) ? 1 : 2;
                i++;
            }
            i = 0;
            size = new double[2] { 0, 0 };
            foreach (int div in divider)
            {
                // With 12 columns at a scale of 160 the width is 160 * (12 - 4) = 1280; a divider
                // of 2 gives 0.
                size[i] = scale[i] * (div - (modifier[i] * 2));
                i++;
            }
            return size;
        }
// A function for getting the color, depending on the algorithm type. Used to easier find if a color has been generated.
        public static ColorEnum GetColorName(Pattern pattern)
        {
            // The returned name is the media name GetColorMedia looks up, so patterns sharing a
            // color share the same color media.
            switch (pattern)
            {
                case Pattern.DiamondGrid:
                case Pattern.DiamondGrid2:
                case Pattern.DiamondBorderGrid:
                    return ColorEnum.Cyan;
                case Pattern.Grid:
                case Pattern.Brickwall:
                case Pattern.Brickwall2:
                    return ColorEnum.Red;
                case Pattern.GridDouble:
                    return ColorEnum.Blue;
                case Pattern.GridTriple:
                    return ColorEnum.Green;
                case Pattern.FeatureAuto:
                case Pattern.FeatureGrid:
                case Pattern.FeatureHSplit:
                case Pattern.FeatureVSplit:
                case Pattern.DiamondFeature:
                    return ColorEnum.Magenta;
                case Pattern.TriangleGrid:
                case Pattern.TriangleRows:
                case Pattern.TriangleColumns:
                    return ColorEnum.Orange;
                default:
                    return ColorEnum.Black;
            }
        }
// For future maintenance, this is broken out from the border setter in the for-loop
        public static void SetParentTrackShadow(VideoTrack current_track, bool wantsSolidBorder)
        {
            // Sets the parent track's glow to blur 1 and intensity 100 in the shared border color,
            // centered at the origin, and enables it only for a solid border.
            current_track.ParentTrackMotion.GlowKeyframes[0].Blur = 1;
            current_track.ParentTrackMotion.GlowKeyframes[0].Intensity = 100;
            current_track.ParentTrackMotion.GlowKeyframes[0].Color = new VideoColor(Global.BorderColor.R, Global.BorderColor.G, Global.BorderColor.B, Global.BorderColor.A);
            current_track.ParentTrackMotion.GlowKeyframes[0].PositionX = 0;
            current_track.ParentTrackMotion.GlowKeyframes[0].PositionY = 0;
            current_track.ParentTrackMotion.GlowEnabled = wantsSolidBorder;
        }
        /// <summary>
        /// Shifts only tracks with nesting level 1, the tile tracks, upward by half the reserved
        /// space, and their glow border with them. This is integer division, so 121 moves them
        /// by 60.
        /// </summary>
        public static void AdjustPositionForSubtitles(TrackGroup trackGroup, int spaceForSubtitles)
        {
            foreach (VideoTrack track in trackGroup)
            {
                if (track.CompositeNestingLevel == 1)
                {
                    track.TrackMotion.MotionKeyframes[0].PositionY += (spaceForSubtitles / 2);
                    track.TrackMotion.GlowKeyframes[0].PositionY += (spaceForSubtitles / 2);
                }
            }
        }
        /// <summary>
        /// Adds whole-cell offsets to the motion and glow keyframes of every track in the list. For
        /// the diamond and triangle patterns the scale array is halved in place, so the caller's
        /// array is changed too.
        /// </summary>
        public static void MoveTracks(double[] scale, Pattern pattern, List<VideoTrack> videoTracks, int[] slots)
        {
            if (pattern == Pattern.TriangleGrid | pattern == Pattern.TriangleRows | pattern == Pattern.TriangleColumns | pattern == Pattern.DiamondGrid | pattern == Pattern.DiamondGrid2 | pattern == Pattern.DiamondBorderGrid)
            {
                // Since template basis is now DtD (doubling to doubling) - the positions need to be divided by 2 if the triangle or diamond is in use.
                scale[0] /= 2;
                scale[1] /= 2;
            }
            foreach (VideoTrack currentTrack in videoTracks)
            {
                // Slot offsets are whole cell counts: 2 slots at a scale of 480 move a tile by
                // 960. The glow border, placed at the tile's position, moves with it.
                currentTrack.TrackMotion.MotionKeyframes[0].PositionX += slots[0] * scale[0];
                currentTrack.TrackMotion.MotionKeyframes[0].PositionY += slots[1] * scale[1];
                currentTrack.TrackMotion.GlowKeyframes[0].PositionX += slots[0] * scale[0];
                currentTrack.TrackMotion.GlowKeyframes[0].PositionY += slots[1] * scale[1];
            }
        }
// Picks the mask preset for a tile of the diamond border pattern from its row and column.
        private static string GetDiamondBorderGridPreset(int columns, int rows, double[][] positions)
        {
            string preset;
            // Corners are tested first, then the top and bottom rows, then the side columns; every
            // other tile gets the plain diamond. For a 3 by 3 grid the center tile is a plain
            // diamond and the top-left one is joined to the bottom right.
            if (rows == 0 && columns == 0) { preset = "AMT_joinToDiamondBotRight"; }
            else if (rows == 0 && columns == positions[0].Length - 1) { preset = "AMT_joinToDiamondBotLeft"; }
            else if (rows == 0) { preset = "AMT_joinToDiamondBot"; }
            else if (rows == positions[1].Length - 1 && columns == 0) { preset = "AMT_joinToDiamondTopRight"; }
            else if (rows == positions[1].Length - 1 && columns == positions[0].Length - 1) { preset = "AMT_joinToDiamondTopLeft"; }
            else if (rows == positions[1].Length - 1) { preset = "AMT_joinToDiamondTop"; }
            else if (columns == 0) { preset = "AMT_joinToDiamondRight"; }
            else if (columns == positions[0].Length - 1) { preset = "AMT_joinToDiamondLeft"; }
            else { preset = "AMT_diamond"; }
            return preset;
        }
        /// <summary>
        /// The member names serve as color media names through GetColorName; Black is what
        /// GetColorName returns for patterns it does not list.
        /// </summary>
        public enum ColorEnum { Red, Blue, Green, Cyan, Magenta, Orange, White, Black};
        /// <summary>
        /// Passed between HandleInvoke and Run as the member name and read back with Enum.Parse, so
        /// a renamed member no longer matches saved text.
        /// </summary>
        public enum Corner { Rectangle, Round, Rounder, Roundest, Oval };
        /// <summary>
        /// Member names are parsed back in Run and also appear in the buss track, tile track and
        /// group names, so renaming one changes all of those.
        /// </summary>
        public enum Pattern { Grid, GridDouble, GridTriple, Brickwall, Brickwall2, FeatureAuto, FeatureGrid, FeatureHSplit, FeatureVSplit, DiamondGrid, DiamondGrid2, DiamondBorderGrid, DiamondFeature, TriangleGrid, TriangleRows, TriangleColumns };
    }
}
