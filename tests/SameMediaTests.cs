/*
 * These tests drive the Assign tab of the track-assigner form through a test host and check the
 * actions that act on events sharing the same media: keeping only that media, copying motion
 * keyframes, copying effect chains through a row-picking dialog, and the temporary scaling tracks
 * of the extended display. Each test builds track groups with Host.CreateTracks, places events
 * with Put, selects sources and clicks buttons found by field name. It then compares flat strings
 * built by Titles, Motion and Chains before and after the click. The "wholeTrackCheckBox" switches
 * scope from the selection's time span to the whole timeline, and Dialog answers each effects
 * dialog it opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;

namespace ZalvaRa.Tests
{
    public class SameMediaTests
    {
        /// <summary>
        /// Blur is how Chains prints the source's Test Blur: empty preset, value 0.8, and keyframes
        /// at 0 ms (0.2) and 500 ms (0.8) as set in EffectsProject. Copied is the source chain
        /// without its AMT_ masking effect, and Source is the whole source chain followed by the "
        /// | " that separates events.
        /// </summary>
        const string Blur = " Blur/=0.8@0:0.2,500:0.8", Copied = "Contrast/Crisp" + Blur, Source = Copied + " Masking/AMT_Src | ";

        [Fact]
        public void KeepOnlyThisRemovesOtherMediaInTheGroupAtTheSelectionThenEverywhere()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                // Two 2 x 2 groups; "others" lets each test check that a second group sharing the
                // same media is left alone.
                List<VideoTrack> tiles = Host.Tiles(host.CreateTracks(2, 2, 10)), others = Host.Tiles(host.CreateTracks(2, 2, 10));
                Media a = new Media("a.mp4"), b = new Media("b.mp4"), c = new Media("c.mp4");
                // Put makes 3000 ms events, so those at 2000 ms span 2000–5000 ms and the b event
                // at 6000 ms lies outside that span.
                Put(tiles[0], a, 2000).Selected = true;
                Put(tiles[1], b, 2000);
                Put(tiles[2], c, 2000).Selected = true;
                Put(tiles[3], b, 6000);
                Put(others[0], b, 2000);
                FormTrackAssigner form = host.TabForm<FormTrackAssigner>("Assign");
                CheckBox whole = Host.Field<CheckBox>(form, "wholeTrackCheckBox");
                Assert.Equal("at selection", whole.Text);
                Assert.False(whole.Checked);

                Host.Click(Host.Field<Button>(form, "bKeepOnlySameMedia"));
                // At the selection only the b event at 2000 ms goes; b at 6000 ms and the untitled
                // events that Titles prints as "Red" stay.
                Assert.Equal(new[] { "Red a", "Red", "Red c", "Red b" }, tiles.Select(Titles));

                Host.Click(whole);
                Assert.Equal("whole timeline", whole.Text);
                Assert.True(whole.Checked);
                Host.Click(Host.Field<Button>(form, "bKeepOnlySameMedia"));
                // With the whole timeline every event in the group whose media differs from the
                // selected ones goes, the untitled ones included, leaving tiles 1 and 3 empty.
                Assert.Equal(new[] { "a", "", "c", "" }, tiles.Select(Titles));
                // The second group still holds its b event and untitled events, so the action is
                // limited to the selected events' group.
                Assert.Equal(new[] { "Red b", "Red", "Red", "Red" }, others.Select(Titles));
            }
        }

        [Fact]
        public void MotionToAllCopiesEveryKeyframeToTheSameMediaInTheGroupOnly()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                List<VideoTrack> tiles = Host.Tiles(host.CreateTracks(2, 2, 10)), others = Host.Tiles(host.CreateTracks(2, 2, 10));
                Media a = new Media("a.mp4"), b = new Media("b.mp4");
                VideoEvent source = Put(tiles[0], a, 2000);
                source.Selected = true;
                // The source starts from the event's default first keyframe, then gets two
                // keyframes with bounds, type, smoothness, rotation and centre, so that every
                // field Motion prints is copied.
                VideoMotionKeyframe first = source.VideoMotion.Keyframes[0];
                first.Bounds = Bounds(100, 50, 900, 500);
                first.Type = VideoKeyframeType.Smooth;
                first.Smoothness = 0.7;
                first.Rotation = 0.3;
                first.Center = new VideoMotionVertex(500, 275);
                source.VideoMotion.Keyframes.Add(new VideoMotionKeyframe(Timecode.FromMilliseconds(500)) { Bounds = Bounds(0, 0, 640, 360), Type = VideoKeyframeType.Hold });
                VideoEvent sameStart = Put(tiles[1], a, 2000);
                // Three extra keyframes the copy must remove, since afterwards sameStart must
                // match the source's two exactly.
                foreach (int ms in new[] { 300, 700, 900 })
                    sameStart.VideoMotion.Keyframes.Add(new VideoMotionKeyframe(Timecode.FromMilliseconds(ms)));
                VideoEvent later = Put(tiles[2], a, 8000), otherMedia = Put(tiles[3], b, 2000), otherGroup = Put(others[0], a, 2000);
                // otherMedia and otherGroup are fresh events, so one default motion string serves
                // as the expected value for both.
                string untouched = Motion(otherMedia);

                Host.Click(Host.Field<Button>(host.TabForm<FormTrackAssigner>("Assign"), "bCopyMediaMotion"));

                // The event at 8000 ms does not overlap the source, yet it is updated too, so
                // motion copying ignores the selection's time span.
                Assert.Equal(Motion(source), Motion(sameStart));
                Assert.Equal(Motion(source), Motion(later));
                Assert.Equal(untouched, Motion(otherMedia));
                Assert.Equal(untouched, Motion(otherGroup));
            }
        }

        [Fact]
        public void EffectsForAllAddsTheChosenAtTheSelectionThenEverywhereAndCancelLeavesAll()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                VideoEvent[] events = EffectsProject(host);
                FormTrackAssigner form = host.TabForm<FormTrackAssigner>("Assign");
                string before = Chains(events);
                // Cancel with rows 0 and 1 picked still opens one Add dialog whose whitelist shows
                // the source's three plug-ins in chain order, and no chain changes.
                Assert.Equal(new[] { "Add Effects to all of same Media | Whitelist - Selected will be added: | VEGAS Soft Contrast, Test Blur, Masking" }, Dialog(form, DialogResult.Cancel, 0, 1));
                Assert.Equal(before, Chains(events));

                Dialog(form, DialogResult.OK, 0, 1);
                // Rows 0 and 1 (Contrast and Blur) are appended to kept and full even where full
                // already has those plug-ins. The event at 7 s is outside the selection and stays
                // empty, and the b event keeps its own chain.
                Assert.Equal(Source + "Masking/AMT_Keep " + Copied + " | Contrast/Old Blur/=0.1 Masking/AMT_Keep Masking/Plain Glow/Old " + Copied + " |  | Contrast/Crisp", Chains(events));

                Host.Click(Host.Field<CheckBox>(form, "wholeTrackCheckBox"));
                // Whole timeline with row 1 only: Blur is appended again to the events at 2 s, and
                // the 7 s event receives Blur printed as "=0.8" with no keyframe part.
                Dialog(form, DialogResult.OK, 1);
                Assert.Equal(Source + "Masking/AMT_Keep " + Copied + Blur + " | Contrast/Old Blur/=0.1 Masking/AMT_Keep Masking/Plain Glow/Old " + Copied + Blur
                    + " | Blur/=0.8 | Contrast/Crisp", Chains(events));
            }
        }

        [Fact]
        public void EffectsForAllListsEachMediaItsOwnChainRowByRow()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                VideoEvent otherMedia = EffectsProject(host)[4];
                // The target is a b event on the sixth tile of the EffectsProject group, so only
                // b's chain can reach it.
                VideoEvent target = Put(Host.Tiles(host.Project.TrackGroups[0])[5], otherMedia.ActiveTake.Media, 2000);
                // Drops b's Contrast/Crisp so that its chain, and so its dialog rows, differ from
                // the source's.
                otherMedia.Effects.RemoveAt(0);
                Chain(otherMedia, host.Vegas.VideoFX, "Masking", "Plain", "Masking", "X", "Test Glow", "Old");
                otherMedia.Selected = true;

                // Both the source and the b event are selected, and row 2 is picked in every
                // dialog that opens.
                List<string> shown = Dialog(host.TabForm<FormTrackAssigner>("Assign"), DialogResult.OK, 2);
                // One dialog per selected media, in that order; the text after the last '|' is the
                // list of plug-in names.
                Assert.Equal(new[] { "VEGAS Soft Contrast, Test Blur, Masking", "Masking, Masking, Test Glow" }, shown.Select(text => text.Split('|').Last().Trim()));
                // Row 2 of b's list is Test Glow, so the target gets only Glow/Old. Test Glow was
                // registered with no parameter, so Chains prints no value part for it.
                Assert.Equal("Glow/Old", Chains(new[] { target }));
            }
        }

        // Row 0 chosen: Update drops the source's other plug-ins, Replace all not chosen; AMT_ presets stay,
        // and only the source's unchosen effects but its AMT_ preset are copied
        [Theory]
        [InlineData(1, "Update Effects for all of same Media", "Contrast/Old Masking/AMT_Keep Glow/Old")]
        [InlineData(2, "Replace Effects for all of same Media", "Contrast/Old Masking/AMT_Keep")]
        public void EffectsForAllUpdatesOrReplacesTheChainsAtTheSelection(int mode, string title, string kept)
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                VideoEvent[] events = EffectsProject(host);
                FormTrackAssigner form = host.TabForm<FormTrackAssigner>("Assign");
                // Index 1 selects Update and 2 selects Replace; the other tests use the default
                // Add.
                Host.Field<ComboBox>(form, "comboCopyMediaEffects").SelectedIndex = mode;

                // Update and Replace show a blacklist, so picking row 0 keeps Contrast out of the
                // copy.
                Assert.StartsWith(title + " | Blacklist", Assert.Single(Dialog(form, DialogResult.OK, 0)));
                Assert.Equal(Source + "Masking/AMT_Keep" + Blur + " | " + kept + Blur + " |  | Contrast/Crisp", Chains(events));
            }
        }

        [Fact]
        public void ExtendedDisplayAddsScalingTracksScalesFromThemAndCleansUp()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                TrackGroup group = host.CreateTracks(2, 2, 10), otherGroup = host.CreateTracks(2, 2, 10);
                List<VideoTrack> tiles = Host.Tiles(group);
                Media a = new Media("a.mp4"), b = new Media("b.mp4");
                VideoEvent first = Put(tiles[0], a, 2000), second = Put(tiles[1], a, 2000);
                first.VideoMotion.Keyframes[0].Bounds = Bounds(300, 200, 900, 600);
                first.Effects.AddEffect(host.Vegas.VideoFX.FindChildByName("VEGAS Soft Contrast"));
                VideoEvent later = Put(tiles[2], a, 6000), otherMedia = Put(tiles[3], b, 2000), bSource = Put(Host.Tiles(otherGroup)[0], b, 2000);
                int trackCount = host.Project.Tracks.Count;
                FormTrackAssigner form = host.TabForm<FormTrackAssigner>("Assign");

                // With nothing selected, Host.Answering returns only the abort message.
                Assert.Equal(new[] { "No Events Selected. Aborting..." }, Host.Answering(() => Host.Click(Host.Field<Button>(form, "bExtend1"))));

                first.Selected = second.Selected = bSource.Selected = true;
                Assert.StartsWith("Created temporary scaling tracks.", Assert.Single(Host.Answering(() => Host.Click(Host.Field<Button>(form, "bExtend1")))));
                // Selected events lie in two groups, so exactly two scaling tracks are added.
                Assert.Equal(trackCount + 2, host.Project.Tracks.Count);
                // Each scaling track is expected as the first track of its group.
                VideoTrack scaling = (VideoTrack)group[0], otherScaling = (VideoTrack)otherGroup[0];
                Assert.All(new[] { scaling, otherScaling }, track => Assert.Equal(true, track.CustomData.GetObject(Global.extendTrackGuid)));
                Assert.Equal("AMT - Temporary Scaling Track", scaling.Name);
                // first and second share media a, so the group's scaling track holds a single
                // copy.
                VideoEvent copy = (VideoEvent)Assert.Single(scaling.Events);
                Assert.Empty(copy.Effects);
                // The copy has none of first's effects and only a full-frame keyframe, not first's
                // 300,200–900,600 bounds.
                AssertCorners(new double[] { 0, 0, 1920, 0, 1920, 1080, 0, 1080 }, Assert.Single(copy.VideoMotion.Keyframes));
                // The other group's scaling copy holds media b from bSource.
                Assert.Same(b, ((VideoEvent)Assert.Single(otherScaling.Events)).ActiveTake.Media);

                first.Selected = second.Selected = false;
                copy.Selected = true;
                // the copy framed to 960 x 540 about the middle, turned by 0.2
                copy.VideoMotion.Keyframes[0].Bounds = Bounds(480, 270, 1440, 810);
                copy.VideoMotion.Keyframes[0].Rotation = 0.2;
                copy.VideoMotion.Keyframes.Add(new VideoMotionKeyframe(Timecode.FromMilliseconds(400)) { Bounds = Bounds(0, 0, 960, 540) });
                string[] unchanged = { Motion(later), Motion(otherMedia), Motion(bSource) };
                Host.Click(Host.Field<Button>(form, "bExtend2"));

                Assert.All(new[] { first, second }, target =>
                {
                    VideoTrack tile = (VideoTrack)target.Track;
                    TrackMotionKeyframe motion = tile.TrackMotion.MotionKeyframes[0];
                    VideoMotionKeyframe colour = ((VideoEvent)tile.Events[0]).VideoMotion.Keyframes[0];
                    // moved by half the tile offset, scaled by tile size / 2 x colour event share, turned
                    double w = motion.Width * 0.5 * (colour.TopRight.X - colour.TopLeft.X) / 1920 / 2, h = motion.Height * 0.5 * (colour.BottomRight.Y - colour.TopRight.Y) / 1080 / 2;
                    double x = 960 + motion.PositionX * 0.5, y = 540 - motion.PositionY * 0.5;
                    double[] corners = { x - w, y - h, x + w, y - h, x + w, y + h, x - w, y + h };
                    // Rotates each expected corner by 0.2 radians about the frame centre (960,
                    // 540), matching the copy's rotation.
                    for (int i = 0; i < 8; i += 2)
                    {
                        double dx = corners[i] - 960, dy = corners[i + 1] - 540;
                        corners[i] = 960 + dx * Math.Cos(0.2) - dy * Math.Sin(0.2);
                        corners[i + 1] = 540 + dx * Math.Sin(0.2) + dy * Math.Cos(0.2);
                    }
                    AssertCorners(corners, target.VideoMotion.Keyframes[0]);
                    // The copy's added keyframe at 400 ms carries over, so each target ends with
                    // keyframes at 0 and 400 ms.
                    Assert.Equal(new[] { 0.0, 400.0 }, target.VideoMotion.Keyframes.Select(k => k.Position.ToMilliseconds()));
                });
                // later (not selected), otherMedia (media b) and bSource (its scaling copy was not
                // selected) keep their motion.
                Assert.Equal(unchanged, new[] { Motion(later), Motion(otherMedia), Motion(bSource) });

                Host.Click(Host.Field<Button>(form, "bExtend3"));
                // Extend3 restores the original track count and leaves no track marked with
                // extendTrackGuid.
                Assert.Equal(trackCount, host.Project.Tracks.Count);
                Assert.DoesNotContain(host.Project.Tracks, track => track.CustomData.GetObject(Global.extendTrackGuid) != null);
            }
        }

        /// <summary>
        /// Adds a 3000 ms event at startMs on the track, with the media's first video stream as its
        /// take.
        /// </summary>
        static VideoEvent Put(VideoTrack track, Media media, double startMs)
        {
            VideoEvent videoEvent = track.AddVideoEvent(Timecode.FromMilliseconds(startMs), Timecode.FromMilliseconds(3000));
            videoEvent.AddTake(media.GetVideoStreamByIndex(0));
            return videoEvent;
        }

        /// <summary>
        /// Joins each event's media title up to its first '.' ("a.mp4" gives "a"), printing "Red"
        /// for events whose media has no title.
        /// </summary>
        static string Titles(VideoTrack track)
        {
            return string.Join(" ", track.Events.Select(e => (e.ActiveTake.Media.Title ?? "Red").Split('.')[0]));
        }

        /// <summary>
        /// Builds an axis-aligned rectangle with corners clockwise from top-left.
        /// </summary>
        static VideoMotionBounds Bounds(float left, float top, float right, float bottom)
        {
            return new VideoMotionBounds(new VideoMotionVertex(left, top), new VideoMotionVertex(right, top), new VideoMotionVertex(right, bottom), new VideoMotionVertex(left, bottom));
        }

        /// <summary>
        /// Prints every keyframe's position, four corners, type, smoothness, rotation and centre,
        /// so that two motions can be compared as strings.
        /// </summary>
        static string Motion(VideoEvent videoEvent)
        {
            return string.Join("; ", videoEvent.VideoMotion.Keyframes.Select(k => string.Join(" ", k.Position, Corners(k), k.Type, k.Smoothness, k.Rotation, k.Center.X, k.Center.Y)));
        }

        static string Corners(VideoMotionKeyframe k)
        {
            return string.Join(" ", new[] { k.TopLeft, k.TopRight, k.BottomRight, k.BottomLeft }.Select(v => v.X + "," + v.Y));
        }

        /// <summary>
        /// Passes when every coordinate is within 0.01, comparing corners clockwise from top-left;
        /// the failure message shows both sets.
        /// </summary>
        static void AssertCorners(double[] expected, VideoMotionKeyframe k)
        {
            float[] actual = { k.TopLeft.X, k.TopLeft.Y, k.TopRight.X, k.TopRight.Y, k.BottomRight.X, k.BottomRight.Y, k.BottomLeft.X, k.BottomLeft.Y };
            Assert.True(expected.Zip(actual, (e, a) => Math.Abs(e - a) < 0.01).All(near => near), string.Join(" ", expected) + " != " + Corners(k));
        }

        // selected source, a with an AMT_ preset, a with a longer chain, a at 7 s, b
        static VideoEvent[] EffectsProject(Host host)
        {
            // Registers the two test plug-ins; Test Blur has a single double parameter, Amount,
            // which Chains prints.
            PlugInNode fx = host.Vegas.VideoFX;
            fx.Add(new PlugInNode("Test Blur", "{test:blur}", true, new OFXDoubleParameter("Amount", 0.5)));
            fx.Add(new PlugInNode("Test Glow", "{test:glow}", false));
            // A 3 x 2 group gives tiles 0–5; tile 5 is left free for the test that adds its own
            // target there.
            List<VideoTrack> tiles = Host.Tiles(host.CreateTracks(3, 2, 10));
            Media a = new Media("a.mp4"), b = new Media("b.mp4");
            VideoEvent source = Put(tiles[0], a, 2000), kept = Put(tiles[1], a, 2000), full = Put(tiles[2], a, 2000), otherMedia = Put(tiles[4], b, 2000);
            source.Selected = true;
            OFXDoubleParameter amount = Chain(source, fx, "VEGAS Soft Contrast", "Crisp", "Test Blur", "", "Masking", "AMT_Src");
            // Sets the value and the keyframes 0 ms at 0.2 and 500 ms at 0.8 that make up the Blur
            // constant.
            amount.Value = 0.8;
            amount.SetValueAtTime(new Timecode(), 0.2);
            amount.SetValueAtTime(Timecode.FromMilliseconds(500), 0.8);
            Chain(kept, fx, "Masking", "AMT_Keep");
            // Sets full's Blur amount to 0.1, which Chains prints as "=0.1" with no '@' part
            // because it has no keyframes.
            Chain(full, fx, "VEGAS Soft Contrast", "Old", "Test Blur", "", "Masking", "AMT_Keep", "Masking", "Plain", "Test Glow", "Old").Value = 0.1;
            Chain(otherMedia, fx, "VEGAS Soft Contrast", "Crisp");
            // Index 3 is an unselected a event at 7000 ms, outside the source's 2000–5000 ms span;
            // index 4 is the b event used by the per-media test.
            return new[] { source, kept, full, Put(tiles[3], a, 7000), otherMedia };
        }

        // adds the (plug-in, preset) pairs; returns the Test Blur amount, if any
        static OFXDoubleParameter Chain(VideoEvent videoEvent, PlugInNode fx, params string[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
                videoEvent.Effects.AddEffect(fx.FindChildByName(pairs[i])).Preset = pairs[i + 1];
            // Returns null when the event has no Test Blur.
            return videoEvent.Effects.Where(effect => effect.PlugIn.Name == "Test Blur").Select(effect => (OFXDoubleParameter)effect.OFXEffect.Parameters[0]).FirstOrDefault();
        }

        static string Chains(IEnumerable<VideoEvent> events)
        {
            return string.Join(" | ", events.Select(e => string.Join(" ", e.Effects.Select(fx => fx.PlugIn.Name.Split(' ').Last() + "/" + fx.Preset
                + (fx.OFXEffect?.Parameters.FirstOrDefault() is OFXDoubleParameter p ? FormattableString.Invariant($"={p.Value}") + (p.IsAnimated ? "@" + string.Join(",", p.Keyframes.Select(k => FormattableString.Invariant($"{k.Time.ToMilliseconds()}:{k.Value}"))) : "") : "")))));
        }

        /// <summary>
        /// Clicks the effects button and answers every FormForMediaCopy that opens: it records
        /// "title | label | items", picks the given rows and sets the result. It asserts that no
        /// message is shown and returns one entry per dialog.
        /// </summary>
        static List<string> Dialog(FormTrackAssigner form, DialogResult answer, params int[] rows)
        {
            List<string> shown = new List<string>();
            Assert.Empty(Host.Answering(() => Host.Click(Host.Field<Button>(form, "bCopyMediaEffects")), handle: dialog =>
            {
                FormForMediaCopy copy = (FormForMediaCopy)dialog;
                shown.Add(string.Join(" | ", copy.Text, copy.label.Text, string.Join(", ", copy.listBox.Items.Cast<string>())));
                foreach (int row in rows)
                    copy.listBox.SetSelected(row, true);
                copy.DialogResult = answer;
            }));
            return shown;
        }
    }
}
