/*
 * These tests drive the Track Creator through the test host, by direct group creation, by form
 * fields, and by its shortcut command's dialog. They check each tile track's first track-motion
 * keyframe (position and size) and its glow keyframe, track and group names, and event effect
 * chains. They also check the plug-in IDs and presets saved in the track's CustomData under
 * Global.effectsGuid and Global.presetsGuid, in chain order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;

namespace ZalvaRa.Tests
{
    public class TrackCreatorTabTests
    {
        const string Masking = "{Svfx:com.vegascreativesoftware:bzmasking}";
        const string SoftContrast = "{stand-in:soft-contrast}";

        /// <summary>
        /// The first track-motion keyframe holds the tile's position and size.
        /// </summary>
        static TrackMotionKeyframe At(VideoTrack track) { return track.TrackMotion.MotionKeyframes[0]; }

        /// <summary>
        /// Returns null when the key is absent or not a List&lt;string&gt;.
        /// </summary>
        static List<string> Saved(Track track, Guid key)
        {
            return track.CustomData.GetObject(key) as List<string>;
        }

        [Fact]
        public void MaskedPatternWithRoundCornersRecordsMaskAndCornerPresets()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                // The arguments are columns, rows, border, pattern and corner style.
                TrackGroup group = host.CreateTracks(4, 4, 10, "DiamondBorderGrid", "Round");

                Assert.Equal("4 by 4 - DiamondBorderGrid", group.Name);
                List<VideoTrack> tiles = Host.Tiles(group);
                // 3 x 3 join positions, the even-parity ones kept
                string[] masks = { "AMT_joinToDiamondBotRight", "AMT_joinToDiamondBotLeft", "AMT_diamond", "AMT_joinToDiamondTopRight", "AMT_joinToDiamondTopLeft" };
                // Five tiles in the order top-left, top-right, centre, bottom-left, bottom-right,
                // at the inner points of the rule test.
                Assert.Equal(new[] { -480.0, 480, 0, -480, 480 }, tiles.Select(t => At(t).PositionX));
                Assert.Equal(new[] { 270.0, 270, 0, -270, -270 }, tiles.Select(t => At(t).PositionY));
                Assert.Equal("DiamondBorderGrid - MID Center", tiles[2].Name);
                // 950 is a 960 tile less the 10 border.
                Assert.Equal(950, At(tiles[0]).Width, 6);
                for (int i = 0; i < tiles.Count; i++)
                {
                    Effect[] effects = ((VideoEvent)tiles[i].Events[0]).Effects.ToArray();
                    // Masking with the tile's join preset comes first, then Soft Contrast with the
                    // small rounded-edge preset, and CustomData stores the same lists.
                    Assert.Equal(new[] { Masking, SoftContrast }, effects.Select(e => e.PlugIn.UniqueID));
                    Assert.Equal(new[] { masks[i], "AMT_roundedEdgesSmall" }, effects.Select(e => e.Preset));
                    Assert.Equal(new[] { Masking, SoftContrast }, Saved(tiles[i], Global.effectsGuid));
                    Assert.Equal(new[] { masks[i], "AMT_roundedEdgesSmall" }, Saved(tiles[i], Global.presetsGuid));
                }
            }
        }

        [Fact]
        public void TriangleGridMakesFourMaskedTracksPerCell()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                List<VideoTrack> tiles = Host.Tiles(host.CreateTracks(4, 2, 10, "TriangleGrid"));

                // Four masked tracks per cell at x = ±480, two cells in all.
                Assert.Equal(8, tiles.Count);
                // The four tracks of a cell share the cell's name.
                Assert.Equal(Enumerable.Repeat("TriangleGrid - LONG Left Half", 4), tiles.Take(4).Select(t => t.Name));
                Assert.Equal(new[] { -480.0, 480 }, tiles.Select(t => At(t).PositionX).Distinct());
                string[] presets = { "AMT_triangleTop", "AMT_triangleRight", "AMT_triangleBottom", "AMT_triangleLeft" };
                // border 10 * 3 / 5 pushes each glow 6 toward its triangle's point
                double[] glowX = { 0, -6, 0, 6 }, glowY = { -6, 0, 6, 0 };
                for (int i = 0; i < 8; i++)
                {
                    Assert.Equal(presets[i % 4], Assert.Single(((VideoEvent)tiles[i].Events[0]).Effects).Preset);
                    Assert.Equal(new[] { presets[i % 4] }, Saved(tiles[i], Global.presetsGuid));
                    TrackMotionKeyframe motion = At(tiles[i]);
                    // The glow keyframe follows the tile's x, shifted by the offset for that
                    // triangle.
                    Assert.Equal(motion.PositionX + glowX[i % 4], tiles[i].TrackMotion.GlowKeyframes[0].PositionX);
                    Assert.Equal(glowY[i % 4], tiles[i].TrackMotion.GlowKeyframes[0].PositionY);
                }
            }
        }

        [Fact]
        public void SlotOffsetsMoveThePatternByWholeOrHalfCells()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                FormTrackCreator form = host.TabForm<FormTrackCreator>("Track Creator");
                List<VideoTrack> plain = Host.Tiles(host.CreateTracks(4, 3, 10, "Brickwall"));
                // Slot offsets of 2 and -1 cells: 2 x 480 = 960 right and 1 x 360 = 360 down,
                // matching the whole-cell asserts.
                Host.Field<TextBox>(form, "slotXTextBox").Text = "2";
                Host.Field<TextBox>(form, "slotYTextBox").Text = "-1";
                List<VideoTrack> whole = Host.Tiles(host.CreateTracks(4, 3, 10, "Brickwall"));
                // The invert box halves the step: 480 right and 180 down.
                Host.Field<CheckBox>(form, "slotsInvertCheckBox").Checked = true;
                List<VideoTrack> half = Host.Tiles(host.CreateTracks(4, 3, 10, "Brickwall"));

                Assert.Equal(14, plain.Count);
                for (int i = 0; i < plain.Count; i++)
                {
                    TrackMotionKeyframe at = At(plain[i]);
                    Assert.Equal(at.PositionX + 960, At(whole[i]).PositionX);
                    Assert.Equal(at.PositionY - 360, At(whole[i]).PositionY);
                    Assert.Equal(at.PositionX + 480, At(half[i]).PositionX);
                    Assert.Equal(at.PositionY - 180, At(half[i]).PositionY);
                    // the glow border moves with its tile
                    Assert.Equal(At(whole[i]).PositionX, whole[i].TrackMotion.GlowKeyframes[0].PositionX);
                    Assert.Equal(At(whole[i]).PositionY, whole[i].TrackMotion.GlowKeyframes[0].PositionY);
                }

                // the diamond scale is doubled for the tiles and halved again for the step
                Host.Field<CheckBox>(form, "slotsInvertCheckBox").Checked = false;
                VideoTrack diamond = Host.Tiles(host.CreateTracks(4, 3, 10, "DiamondGrid"))[0];
                // With slots 2 and -1 still set, the shift is again +960 and -360.
                Assert.Equal(-480 + 960, At(diamond).PositionX);
                Assert.Equal(540 - 360, At(diamond).PositionY);
            }
        }

        [Fact]
        public void SubtitleSpaceShrinksTheAreaAndLiftsEachGridFlagsGroup()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                FormTrackCreator form = host.TabForm<FormTrackCreator>("Track Creator");
                Host.Field<TextBox>(form, "spaceForSubtitlesTextBox").Text = "121";
                Host.Field<CheckBox>(form, "gridDoubleCheckBox").Checked = true;
                // The grid-double box adds a second group, so one call builds two groups.
                host.CreateTracks(4, 3, 10);

                Assert.Equal(new[] { "4 by 3 - Grid", "4 by 3 - GridDouble" }, host.Project.TrackGroups.Select(g => g.Name));
                // 959 high: rows of 319.67 from 959 / 2 = 479 (integer), lifted by 121 / 2 = 60
                List<VideoTrack> grid = Host.Tiles(host.Project.TrackGroups[0]);
                double[] rows = grid.Select(t => At(t).PositionY).Distinct().ToArray();
                // Rows from 479: 479 - 319.67/2 + 60 = 379.17, and 479 - 479.5 + 60 = 59.5.
                Assert.Equal(new[] { 379.1667, 59.5, -260.1667 }, rows.Select(y => Math.Round(y, 4)));
                Assert.All(grid, t => Assert.Equal(At(t).PositionY, t.TrackMotion.GlowKeyframes[0].PositionY));
                // Row height 959 / 3 less the border.
                Assert.Equal(959 / 3.0 - 10, At(grid[0]).Height, 6);
                List<VideoTrack> pairs = Host.Tiles(host.Project.TrackGroups[1]);
                // GridDouble tiles sit on the inner row and column lines: 479 - 319.67 + 60 =
                // 219.33, and x = -480, 0, 480.
                Assert.Equal(new[] { 219.3333, -100.3333 }, pairs.Select(t => Math.Round(At(t).PositionY, 4)).Distinct());
                Assert.Equal(new[] { -480.0, 0, 480 }, pairs.Select(t => At(t).PositionX).Distinct());
            }
        }

        [Fact]
        public void ShortcutBuildsTheTypedGridOnOkAndNothingOnCancel()
        {
            using (Host host = new Host())
            {
                CustomCommand shortcut = host.Command("LanroTec Track Creator");
                // Cancel creates no tracks and shows no message.
                Assert.Empty(Host.Answering(shortcut.RaiseInvoked, handle: form => Close(form, DialogResult.Cancel)));
                Assert.Empty(host.Project.Tracks);

                // Fills the dialog's text boxes in order: 3 columns, 2 rows, 0, and 100 of
                // subtitle space.
                Assert.Empty(Host.Answering(shortcut.RaiseInvoked, handle: form => Close(form, DialogResult.OK, "3", "2", "0", "100")));
                TrackGroup group = Assert.Single(host.Project.TrackGroups);
                Assert.Equal("3 by 2 - Grid", group.Name);
                List<VideoTrack> tiles = Host.Tiles(group);
                Assert.Equal(6, tiles.Count);
                Assert.Equal("Grid - TOP Left", tiles[0].Name);
                // Columns step 1920 / 3 = 640.
                Assert.Equal(new[] { -640.0, 0, 640 }, tiles.Select(t => At(t).PositionX).Distinct());
                // 980 high after the subtitle space, lifted by 50
                Assert.Equal(new[] { 295.0, -195 }, tiles.Select(t => At(t).PositionY).Distinct());
            }
        }

        /// <summary>
        /// Types the values into the text boxes of the form's first control, in order, then sets
        /// the result and closes the form.
        /// </summary>
        static void Close(Form form, DialogResult result, params string[] values)
        {
            List<TextBox> boxes = form.Controls[0].Controls.OfType<TextBox>().ToList();
            for (int i = 0; i < values.Length; i++)
                boxes[i].Text = values[i];
            form.DialogResult = result;
            form.Close();
        }
    }
}
