/*
 * Drives the Assign tab on groups made by Host. It checks which selected source videos get copied
 * onto a group's tiles, over which span, and with which take offset, scale and mask, along with
 * the messages each run raises. Radio buttons choose whether the span comes from the two markers
 * around the cursor, the region around it, or the loop region. The randCheckBox cycles how sources
 * are dealt to tiles. Helpers read the private track list, click the assign button, and pick out
 * copies, which are video events whose media has no generator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;

namespace ZalvaRa.Tests
{
    public class AssignTests
    {
        static ListBox TrackList()
        {
            // The track list is a static field, so it is read through reflection with a null
            // instance and is shared by every Assign form.
            return (ListBox)typeof(FormTrackAssigner).GetField("trackListBox", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        static List<string> Assign(FormTrackAssigner form)
        {
            return Host.Answering(() => Host.Click(Host.Field<Button>(form, "bAssignTracks")));
        }

        static Media MediaOf(Track source)
        {
            return ((VideoEvent)source.Events[0]).ActiveTake.Media;
        }

        static List<VideoEvent> Copies(Track track)
        {
            return track.Events.OfType<VideoEvent>().Where(e => e.ActiveTake.Media.Generator == null).ToList();
        }

        static void SelectAll(params Track[] sources)
        {
            foreach (Track source in sources)
                foreach (TrackEvent e in source.Events)
                    e.Selected = true;
        }

        /// <summary>
        /// Checks a copy's start and end on the timeline and where its take starts in the source,
        /// all in milliseconds.
        /// </summary>
        static void AssertSpan(VideoEvent copy, double start, double end, double offset)
        {
            Assert.Equal(start, copy.Start.ToMilliseconds());
            Assert.Equal(end, copy.End.ToMilliseconds());
            Assert.Equal(offset, copy.ActiveTake.Offset.ToMilliseconds());
        }

        [Fact]
        public void EachTabShowsItsPanelAloneAndAssignListsGroupsMadeAfterOpening()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                // Both groups are made after the dock opens, so the Assign list must pick them up
                // when its tab is shown.
                host.CreateTracks(2, 1, 0);
                host.CreateTracks(1, 2, 0);
                string[] tabs = { "Track Creator", "Assign", "Animate", "Transition", "Tools", "Help" };
                Panel[] panels = Host.Field<Panel[]>(host.Module, "panelGroup");
                Button[] buttons = Host.Field<Button[]>(host.Module, "buttonGroup");
                for (int i = 0; i < tabs.Length; i++)
                {
                    Assert.Same(panels[i], host.Tab(tabs[i]));
                    for (int j = 0; j < buttons.Length; j++)
                        Assert.Equal(i == j ? Global.ButtonColor() : Global.BGColor(), buttons[j].BackColor);
                    if (tabs[i] == "Assign")
                        Assert.Equal(new[] { "(0) 2 by 1 - Grid", "(1) 1 by 2 - Grid", "(2) Selected Tracks" }, TrackList().Items.Cast<string>());
                }
            }
        }

        [Fact]
        public void AssignByMarkersAroundCursorCopiesInOrderTrimmedScaledWithTrackEffects()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                TrackGroup group = host.CreateTracks(3, 2, 0, "DiamondGrid");
                VideoTrack a = host.AddSourceTrack("clipA", 2000, 10000, 20000, 1000);
                // b's first and last events only touch the span, so they give no copy
                VideoTrack b = host.AddSourceTrack("clipB", 0, 4000, 4000, 4000, 8000, 1000);
                ((VideoEvent)a.Events[0]).ActiveTake.Offset = Timecode.FromMilliseconds(1000);
                SelectAll(a, b);
                foreach (double ms in new double[] { 1000, 4000, 8000 })
                    host.Project.Markers.Add(new Marker(Timecode.FromMilliseconds(ms)));
                // The cursor at 5000 lies between the markers at 4000 and 8000, so the span is
                // 4000 to 8000 and the marker at 1000 goes unused.
                host.Vegas.Transport.CursorPosition = Timecode.FromMilliseconds(5000);

                FormTrackAssigner form = host.TabForm<FormTrackAssigner>("Assign");
                Assert.Equal("in order", Host.Field<CheckBox>(form, "randCheckBox").Text);
                Assert.Empty(Assign(form));

                List<VideoTrack> tiles = Host.Tiles(group);
                Assert.Equal(6, tiles.Count);
                float aspect = 1920f / 1080f;
                for (int i = 0; i < tiles.Count; i++)
                {
                    VideoEvent copy = Assert.Single(Copies(tiles[i]));
                    // In order mode the tiles alternate between the selected sources: a on even
                    // tiles, b on odd ones.
                    Assert.Same(MediaOf(i % 2 == 0 ? a : b), copy.ActiveTake.Media);
                    AssertSpan(copy, 4000, 8000, i % 2 == 0 ? 3000 : 0);

                    // Each tile's scale factor is stored under Global.factorGuid. The copy's first
                    // video motion keyframe must measure 1920 by 1080 scaled by
                    // Global.GetScaleVertex, with a smooth keyframe type.
                    double factor = (double)tiles[i].CustomData.GetObject(Global.factorGuid);
                    VideoMotionVertex scale = Global.GetScaleVertex(factor, aspect);
                    VideoMotionKeyframe key = copy.VideoMotion.Keyframes[0];
                    Assert.Equal(1920 * scale.X, key.TopRight.X - key.TopLeft.X, 2);
                    Assert.Equal(1080 * scale.Y, key.BottomLeft.Y - key.TopLeft.Y, 2);
                    Assert.Equal(VideoKeyframeType.Smooth, key.Type);

                    // The DiamondGrid style gives each copy a single Masking effect with the
                    // diamond preset.
                    Effect mask = Assert.Single(copy.Effects);
                    Assert.Equal("AMT_diamond", mask.Preset);
                    Assert.Equal("Masking", mask.PlugIn.Name);
                }
                // a 3 by 2 tile is narrower than 16:9, so its copy keeps two thirds of the width
                VideoMotionKeyframe firstKey = Copies(tiles[0])[0].VideoMotion.Keyframes[0];
                Assert.Equal(1280, firstKey.TopRight.X - firstKey.TopLeft.X, 2);
            }
        }

        [Fact]
        public void AssignByRegionRandomEvenlyUsesEachSourceOncePerRound()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                TrackGroup group = host.CreateTracks(3, 2, 0);
                VideoTrack[] sources = { host.AddSourceTrack("clipA", 0, 20000), host.AddSourceTrack("clipB", 0, 20000), host.AddSourceTrack("clipC", 0, 20000) };
                SelectAll(sources);
                // The regions run 1000 to 3000 and 6000 to 10000. The cursor at 7000 falls in the
                // second, so every copy runs 6000 to 10000, and since the sources start at 0 their
                // takes start 6000 in.
                host.Project.Regions.Add(new Region(Timecode.FromMilliseconds(1000), Timecode.FromMilliseconds(2000)));
                host.Project.Regions.Add(new Region(Timecode.FromMilliseconds(6000), Timecode.FromMilliseconds(4000)));
                host.Vegas.Transport.CursorPosition = Timecode.FromMilliseconds(7000);

                FormTrackAssigner form = host.TabForm<FormTrackAssigner>("Assign");
                CheckBox rand = Host.Field<CheckBox>(form, "randCheckBox");
                // Each click moves the mode on from in order to random, then to random (evenly).
                Host.Click(rand);
                Assert.Equal("random", rand.Text);
                Host.Click(rand);
                Assert.Equal("random (evenly)", rand.Text);
                Host.Click(Host.Field<RadioButton>(form, "cutByRegion"));
                Assert.Empty(Assign(form));

                List<VideoTrack> tiles = Host.Tiles(group);
                Assert.Equal(6, tiles.Count);
                List<VideoEvent> copies = tiles.Select(tile => Assert.Single(Copies(tile))).ToList();
                Assert.All(copies, copy => AssertSpan(copy, 6000, 10000, 6000));
                HashSet<Media> all = new HashSet<Media>(sources.Select(MediaOf));
                // Evenly deals every source once before reusing any, so tiles 0 to 2 hold the
                // three sources and so do tiles 3 to 5.
                Assert.True(all.SetEquals(copies.Take(3).Select(c => c.ActiveTake.Media)));
                Assert.True(all.SetEquals(copies.Skip(3).Select(c => c.ActiveTake.Media)));
            }
        }

        [Fact]
        public void AssignBySelectionWithCompositingFillsSelectedNonParentTracks()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                TrackGroup group = host.CreateTracks(2, 2, 0);
                List<VideoTrack> tiles = Host.Tiles(group);
                // group[0] is the group's parent track. Compositing mode must skip it even though
                // it is selected.
                VideoTrack bus = (VideoTrack)group[0];
                VideoTrack plain = new VideoTrack(host.Project, host.Project.Tracks.Count, "plain");
                host.Project.Tracks.Add(plain);
                VideoTrack a = host.AddSourceTrack("clipA", 5000, 5000);
                SelectAll(a);
                // The parent, one tile and the plain track outside the group are selected.
                bus.Selected = tiles[1].Selected = plain.Selected = true;
                // The loop from 3000 to 7000 overlaps the source from 5000 on, so each copy runs
                // 5000 to 7000 with its take at 0.
                host.Vegas.Transport.LoopRegionStart = Timecode.FromMilliseconds(3000);
                host.Vegas.Transport.LoopRegionLength = Timecode.FromMilliseconds(4000);

                FormTrackAssigner form = host.TabForm<FormTrackAssigner>("Assign");
                // The last list entry targets the selected tracks rather than a group.
                TrackList().SelectedIndex = TrackList().Items.Count - 1;
                Host.Click(Host.Field<RadioButton>(form, "cutBySelection"));
                Host.Click(Host.Field<CheckBox>(form, "compositingModeCheckBox"));
                Assert.Empty(Assign(form));

                AssertSpan(Assert.Single(Copies(tiles[1])), 5000, 7000, 0);
                AssertSpan(Assert.Single(Copies(plain)), 5000, 7000, 0);
                Assert.Empty(Copies(bus));
                Assert.All(tiles.Where(tile => tile != tiles[1]), tile => Assert.Empty(Copies(tile)));
            }
        }

        [Fact]
        public void AssignRefusesSelectedTargetsAndReportsMissingSpansAndSources()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                TrackGroup group = host.CreateTracks(2, 1, 0);
                List<VideoTrack> tiles = Host.Tiles(group);
                VideoTrack a = host.AddSourceTrack("clipA", 0, 10000);
                SelectAll(a);
                host.Project.Markers.Add(new Marker(Timecode.FromMilliseconds(1000)));
                host.Project.Markers.Add(new Marker(Timecode.FromMilliseconds(3000)));
                host.Project.Regions.Add(new Region(Timecode.FromMilliseconds(1000), Timecode.FromMilliseconds(1000)));
                host.Vegas.Transport.CursorPosition = Timecode.FromMilliseconds(5000);
                FormTrackAssigner form = host.TabForm<FormTrackAssigner>("Assign");

                // A selected event in a target track stops the run before anything else is
                // checked.
                tiles[0].Events[0].Selected = true;
                Assert.Equal(new[] { "There are selected events in the targeted TrackGroup or track selection. \n\nAborting..." }, Assign(form));
                tiles[0].Events[0].Selected = false;

                // The markers at 1000 and 3000 both lie left of the cursor at 5000.
                Assert.Equal(new[] { "Cursor does not have markers to both sides. Aborting..." }, Assign(form));

                Host.Click(Host.Field<RadioButton>(form, "cutByRegion"));
                // The only region, 1000 to 2000, does not hold the cursor.
                Assert.Equal(new[] { "No Region found around the Curser. \n\n Aborting.." }, Assign(form));

                Host.Click(Host.Field<RadioButton>(form, "cutBySelection"));
                // With the source deselected, the selection mode finds nothing to copy.
                a.Events[0].Selected = false;
                Assert.Equal(new[] { "No Videos to copy selected. Aborting..." }, Assign(form));

                // None of the refused runs left a copy behind.
                Assert.All(tiles, tile => Assert.Empty(Copies(tile)));
            }
        }

        [Fact]
        public void DebugModeCheckBoxSwitchesGlobalDebugAndItsMessages()
        {
            using (Host host = new Host())
            {
                try
                {
                    host.OpenDock();
                    // The Debug Mode box on the Tools tab is found by its text and switches the
                    // static Global.Debug.
                    CheckBox debug = Host.Find<ThemedCheckBox>(host.Tab("Tools"), box => box.Text == "Debug Mode");
                    debug.Checked = true;
                    Assert.True(Global.Debug);
                    FormTrackAssigner form = host.TabForm<FormTrackAssigner>("Assign");
                    Host.Click(Host.Field<RadioButton>(form, "cutBySelection"));
                    // With debug on, the run's first message reports entering TrackAssigner.Run().
                    Assert.Equal("Entered TrackAssigner.Run()", Assign(form).First());
                    debug.Checked = false;
                    Assert.False(Global.Debug);
                    // With debug off only the real message remains, because this test made no
                    // group.
                    Assert.Equal(new[] { "No Tracks in Project yet. Aborting..." }, Assign(form));
                }
                finally
                {
                    // Global.Debug is static, so it is cleared even when an assertion fails, which
                    // keeps debug messages out of other tests.
                    Global.Debug = false;
                }
            }
        }
    }
}
