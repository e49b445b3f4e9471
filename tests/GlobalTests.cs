/*
 * Unit tests for the static Global helpers, each run inside a fresh Host whose 1920 x 1080 project
 * and transport the helpers read. Small helpers build timecodes from milliseconds, move the cursor
 * before a marker or region lookup, register a plug-in with one double and one string parameter,
 * and print vertices and keyframes as strings so that each expectation is a one-line literal. The
 * tests cover lookups by time, the compositing family walks, motion geometry, OFX keyframe
 * shifting and copying, and grid data kept in track custom data. Each case pins boundary behaviour
 * with exact numbers, such as whether an equal start or end counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ScriptPortal.Vegas;
using Xunit;

namespace ZalvaRa.Tests
{
    public class GlobalTests
    {
        /// <summary>
        /// A track whose IsVideo answers false, placed among video tracks so the compositing walks
        /// can be seen to pass over a non-video track.
        /// </summary>
        sealed class NonVideoTrack : Track
        {
            public NonVideoTrack(int index) : base(index, "audio") { }
            public override bool IsVideo() { return false; }
        }

        static Timecode Ms(double milliseconds) { return Timecode.FromMilliseconds(milliseconds); }

        /// <summary>
        /// The cursor is set first because the parameterless lookups take the position from the
        /// transport; region picks which lookup runs.
        /// </summary>
        static int AtCursor(Host host, double milliseconds, bool region)
        {
            host.Vegas.Transport.CursorPosition = Ms(milliseconds);
            return region ? Global.GetRegionBeforeCursorPosition() : Global.GetMarkerBeforeCursorPosition();
        }

        /// <summary>
        /// Registers a plug-in with a double parameter at position 0 and a string parameter at
        /// position 1; Amount and Text below cast by those positions, so the order here must match.
        /// </summary>
        static PlugInNode TestPlugIn(Host host)
        {
            PlugInNode node = new PlugInNode("Test", "{test:ofx}", true, new OFXDoubleParameter("Amount", 0), new OFXStringParameter("Text", "a"));
            host.Vegas.VideoFX.Add(node);
            return node;
        }

        /// <summary>
        /// Formats with the invariant culture so 0.5 prints with a dot on any machine, keeping the
        /// string expectations stable.
        /// </summary>
        static string XY(VideoMotionVertex vertex) { return FormattableString.Invariant($"{vertex.X} {vertex.Y}"); }

        static OFXDoubleParameter Amount(Effect effect) { return (OFXDoubleParameter)effect.OFXEffect.Parameters[0]; }

        static OFXStringParameter Text(Effect effect) { return (OFXStringParameter)effect.OFXEffect.Parameters[1]; }

        /// <summary>
        /// Renders keyframes as ms=value pairs joined by spaces, for example 1000=0 2000=10.
        /// </summary>
        static string Keys<T>(IEnumerable<OFXKeyframe<T>> keyframes) { return string.Join(" ", keyframes.Select(k => k.Time.ToMilliseconds() + "=" + k.Value)); }

        [Fact]
        public void MarkerAndRegionLookupsFindTheOneBeforeTheCursor()
        {
            using (Host host = new Host())
            {
                // The new project already holds one marker at 1000 ms, yet a cursor at 2000 gives
                // -1; this and the 10000 ms case below expect no index when the cursor is past the
                // last marker.
                Assert.Equal(-1, AtCursor(host, 2000, false));
                Assert.Equal(1000, Assert.Single(host.Project.Markers).Position.ToMilliseconds());

                host.Project.Markers.Add(new Marker(Ms(5000)));
                host.Project.Markers.Add(new Marker(Ms(9000)));
                // Markers now sit at 1000, 5000 and 9000 ms. 6000 gives index 1 (5000), while 5000
                // itself gives 0, so a marker exactly at the cursor is not counted as before it.
                Assert.Equal(1, AtCursor(host, 6000, false));
                Assert.Equal(0, AtCursor(host, 5000, false));
                Assert.Equal(-1, AtCursor(host, 500, false));
                Assert.Equal(-1, AtCursor(host, 10000, false));

                // Regions span 2000–4000 and 6000–8000 ms. A cursor inside the first or on its end
                // gives 0, one in the gap gives -1, and one on its start gives -1: start
                // exclusive, end inclusive.
                host.Project.Regions.Add(new Region(Ms(2000), Ms(2000)));
                host.Project.Regions.Add(new Region(Ms(6000), Ms(2000)));
                Assert.Equal(0, AtCursor(host, 3000, true));
                Assert.Equal(0, AtCursor(host, 4000, true));
                Assert.Equal(-1, AtCursor(host, 5000, true));
                Assert.Equal(-1, AtCursor(host, 2000, true));
            }
        }

        [Fact]
        public void EventLookupsCountAnEqualEndButNeedStrictOverlapInAFrame()
        {
            using (Host host = new Host())
            {
                // Events span 0–1000, 1000–2000 and 3000–4000 ms.
                VideoTrack track = host.AddSourceTrack("clipA", 0, 1000, 1000, 1000, 3000, 1000);

                // At 1000 ms the first event wins because its end counts while the second's start
                // does not; 0 ms, the first event's start, therefore finds nothing.
                Assert.Equal(0, Global.GetIndexOfEventAtTimecode(track, Ms(1000)));
                Assert.Equal(-1, Global.GetIndexOfEventAtTimecode(track, Ms(2500)));
                Assert.Equal(-1, Global.GetIndexOfEventAtTimecode(track, Ms(0)));

                // Frames need strict overlap: for 1000–3000 the events touching only at 1000 and
                // 3000 are left out, so first and last are both 1; 2000–3000 only touches two
                // events at their edges and finds none.
                Assert.Equal(1, Global.GetIndexOfFirstEventInTimeFrame(track, Ms(1000), Ms(3000)));
                Assert.Equal(1, Global.GetIndexOfLastEventInTimeFrame(track, Ms(1000), Ms(3000)));
                Assert.Equal(0, Global.GetIndexOfFirstEventInTimeFrame(track, Ms(500), Ms(3500)));
                Assert.Equal(2, Global.GetIndexOfLastEventInTimeFrame(track, Ms(500), Ms(3500)));
                Assert.Equal(-1, Global.GetIndexOfFirstEventInTimeFrame(track, Ms(2000), Ms(3000)));
                Assert.Equal(-1, Global.GetIndexOfLastEventInTimeFrame(track, Ms(2000), Ms(3000)));
            }
        }

        [Fact]
        public void CompositingWalksSkipOtherTracksAndStopAtTheFamilyEnd()
        {
            using (Host host = new Host())
            {
                Project project = host.Project;
                // Nesting levels by index are 0:0, 1:1, 2:2, 3 non-video, 4:1, 5:0, 6:1; after the
                // cast t holds null at index 3.
                foreach (int level in new[] { 0, 1, 2, -1, 1, 0, 1 })
                    project.Tracks.Add(level < 0 ? (Track)new NonVideoTrack(project.Tracks.Count)
                        : new VideoTrack(project, project.Tracks.Count, "T" + project.Tracks.Count) { CompositeNestingLevel = level });
                VideoTrack[] t = project.Tracks.Select(track => track as VideoTrack).ToArray();

                // The expected parent is the nearest earlier video track at a lower level: t[4]
                // passes the deeper t[2] and the non-video track to reach t[0].
                Assert.Same(t[1], Global.GetCompositingParent(t[2]));
                Assert.Same(t[0], Global.GetCompositingParent(t[4]));

                // The family of t[0] ends before t[5], the next track at level 0, giving 4; t[1]'s
                // ends at 3, just before t[4] at its own level; t[2] has no child and gives its
                // own index; t[5]'s runs to the project's last index, 6.
                Assert.Equal(4, Global.GetIndexOfLastCompositingChild(t[0]));
                Assert.Equal(3, Global.GetIndexOfLastCompositingChild(t[1]));
                Assert.Equal(2, Global.GetIndexOfLastCompositingChild(t[2]));
                Assert.Equal(6, Global.GetIndexOfLastCompositingChild(t[5]));

                // The list runs from the family root through the given track, video tracks only:
                // for t[4] that is t[0], t[1], t[2] and t[4] with index 3 dropped, and a root
                // alone yields just itself.
                Assert.Equal(new[] { t[0] }, Global.GetVideoTracksInCompositing(t[0]));
                Assert.Equal(new[] { t[0], t[1], t[2], t[4] }, Global.GetVideoTracksInCompositing(t[4]));
                Assert.Equal(new[] { t[5], t[6] }, Global.GetVideoTracksInCompositing(t[6]));
            }
        }

        [Fact]
        public void MotionConversionsMeasureRotatedBoundsAndScaleOneAxis()
        {
            using (Host host = new Host())
            {
                // Track motion puts the origin at the frame centre with y upward: x − 960 and 540
                // − y, so (0, 0) becomes (−960, 540); the reverse maps (100, 200) to (1060, 340).
                Assert.Equal(new double[] { 0, 0 }, Global.ConvertVideoToTrackMotion(new double[] { 960, 540 }));
                Assert.Equal(new double[] { -960, 540 }, Global.ConvertVideoToTrackMotion(new double[] { 0, 0 }));
                Assert.Equal(new double[] { 1060, 340 }, Global.ConvertTrackToVideoMotion(new double[] { 100, 200 }));

                // The corners form a rectangle turned off the axes; the expected width matches the
                // first edge, √(300² + 400²) = 500, the height the second, √(80² + 60²) = 100, and
                // the centre the corner average (440/4, 920/4) = (110, 230).
                VideoMotionBounds rotated = new VideoMotionBounds(new VideoMotionVertex(0, 0), new VideoMotionVertex(300, 400),
                    new VideoMotionVertex(220, 460), new VideoMotionVertex(-80, 60));
                Assert.Equal(500f, Global.GetWidthOfVideoMotion(rotated), 3);
                Assert.Equal(100f, Global.GetHeightOfVideoMotion(rotated), 3);
                Assert.Equal(new double[] { 110, 230 }, Global.GetCenterPointOfVideoMotion(rotated));

                // The expectations keep one axis at 1 and shrink the other by the ratio of the
                // arguments: (2, 1) gives y = 0.5, (0.5, 1) gives x = 0.5, and equal arguments
                // give 1 1.
                Assert.Equal("1 0.5", XY(Global.GetScaleVertex(2.0, 1.0)));
                Assert.Equal("0.5 1", XY(Global.GetScaleVertex(0.5, 1.0)));
                Assert.Equal("1 1", XY(Global.GetScaleVertex(1.5, 1.5)));

                VideoEvent videoEvent = (VideoEvent)host.AddSourceTrack("clipA", 0, 1000).Events[0];
                // The bounds are 960 by 270 in a 1920 x 1080 project, so the expected scale is
                // 960/1920 = 0.5 by 270/1080 = 0.25.
                videoEvent.VideoMotion.Keyframes[0].Bounds = new VideoMotionBounds(new VideoMotionVertex(100, 50), new VideoMotionVertex(1060, 50),
                    new VideoMotionVertex(1060, 320), new VideoMotionVertex(100, 320));
                Assert.Equal("0.5 0.25", XY(Global.GetScaleVertexFromEvent(videoEvent, Global.ProjectSettings)));

                // Points are averaged per axis; an empty list is expected to yield NaN in every
                // slot rather than throw.
                Assert.Equal(new double[] { 10, 20 }, Global.GetAverageCenterPoint(new List<double[]> { new double[] { 0, 0 }, new double[] { 20, 40 } }));
                Assert.All(Global.GetAverageCenterPoint(new List<double[]>()), value => Assert.True(double.IsNaN(value)));
            }
        }

        [Fact]
        public void OFXKeyframeShiftsFollowTheMovedEventStart()
        {
            using (Host host = new Host())
            {
                VideoEvent videoEvent = (VideoEvent)host.AddSourceTrack("clipA", 0, 6000).Events[0];
                // A built-in effect is added first so the test plug-in sits at index 1, which the
                // RemoveAt below relies on.
                videoEvent.Effects.AddEffect(host.Vegas.VideoFX.FindChildByName("VEGAS Soft Contrast"));
                PlugInNode node = TestPlugIn(host);
                Effect effect = videoEvent.Effects.AddEffect(node);
                // Values are ms / 100 in integer division: 0, 10 and 20.
                foreach (int ms in new[] { 0, 1000, 2000 })
                    Amount(effect).SetValueAtTime(Ms(ms), ms / 100);

                // Moving the event start 1000 ms earlier is expected to push every keyframe 1000
                // ms later relative to the event.
                Global.AdjustOFXKeyframesAfterVideoEventStartMovedBackwards(videoEvent, Ms(1000));
                Assert.Equal("1000=0 2000=10 3000=20", Keys(Amount(effect).Keyframes));

                // A fresh copy of the test effect is added and the first one dropped, so the
                // checks below see only new keyframes.
                effect = videoEvent.Effects.AddEffect(node);
                videoEvent.Effects.RemoveAt(1);
                // keyframe 1 after the new start stays; one before it is folded into keyframe 0
                foreach (int ms in new[] { 0, 3000, 5000 })
                    Amount(effect).SetValueAtTime(Ms(ms), ms / 100);
                Amount(effect).Keyframes[1].Interpolation = OFXInterpolationType.Smooth;
                foreach (int ms in new[] { 0, 500, 1000, 3000 })
                    Text(effect).SetValueAtTime(Ms(ms), "t" + ms);
                Text(effect).Keyframes[2].Interpolation = OFXInterpolationType.Hold;
                Effect single = videoEvent.Effects.AddEffect(node);
                Amount(single).SetValueAtTime(Ms(0), 7);

                // Answering collects any message box the call opens; the empty list asserted below
                // shows it opens none.
                List<string> boxes = Host.Answering(() => Global.AdjustOFXKeyframesAfterVideoEventStartMovedForwards(videoEvent, Ms(2000)));

                // With the start moved 2000 ms on, the 0 ms key gives way to one at 0 holding the
                // value at 2000 ms, 0 + 30 × 2000/3000 = 20, and the rest move 2000 ms earlier;
                // the new key is Linear while the moved one keeps Smooth.
                Assert.Equal("0=20 1000=30 3000=50", Keys(Amount(effect).Keyframes));
                Assert.Equal("Linear Smooth", string.Join(" ", Amount(effect).Keyframes.Take(2).Select(k => k.Interpolation)));
                // Text keys at 0, 500 and 1000 ms all fall before the new start; only the last,
                // t1000, is kept at 0 with its Hold, and t3000 moves to 1000.
                Assert.Equal("0=t1000 1000=t3000", Keys(Text(effect).Keyframes));
                Assert.Equal(OFXInterpolationType.Hold, Text(effect).Keyframes[0].Interpolation);
                // A lone key at the start is neither moved nor dropped.
                Assert.Equal("0=7", Keys(Amount(single).Keyframes));
                Assert.Empty(boxes);
            }
        }

        [Fact]
        public void CopyOFXParameterValuesBringsDoubleKeyframesOnlyWhenAsked()
        {
            using (Host host = new Host())
            {
                VideoEvent videoEvent = (VideoEvent)host.AddSourceTrack("clipA", 0, 2000).Events[0];
                PlugInNode node = TestPlugIn(host);
                Effect source = videoEvent.Effects.AddEffect(node), plain = videoEvent.Effects.AddEffect(node), keyed = videoEvent.Effects.AddEffect(node);
                // The static Value 7 is set apart from the keyframes 0=1 and 1000=2.
                Amount(source).Value = 7;
                Amount(source).SetValueAtTime(Ms(0), 1);
                Amount(source).SetValueAtTime(Ms(1000), 2);
                Amount(source).Keyframes[1].Interpolation = OFXInterpolationType.Hold;
                Text(source).Value = "z";
                Text(source).SetValueAtTime(Ms(500), "y");

                // false copies values only; true also brings the double keyframes with their
                // interpolation, as the Hold on key 1 shows.
                Global.CopyOFXParameterValues(source, plain, false);
                Global.CopyOFXParameterValues(source, keyed, true);

                Assert.Equal(7, Amount(plain).Value);
                Assert.False(Amount(plain).IsAnimated);
                Assert.Equal("0=1 1000=2", Keys(Amount(keyed).Keyframes));
                Assert.Equal(OFXInterpolationType.Hold, Amount(keyed).Keyframes[1].Interpolation);
                // The string parameter gets its Value z in both targets but not its keyframe, even
                // when keyframes are asked for.
                Assert.All(new[] { plain, keyed }, target => Assert.Equal("z", Text(target).Value));
                Assert.False(Text(keyed).IsAnimated);
            }
        }

        [Fact]
        public void CustomDataCopiesGridInfoAndKeepsEffectListsParallel()
        {
            using (Host host = new Host())
            {
                Global.Debug = false;
                VideoTrack tile = host.AddSourceTrack("tile"), copy = host.AddSourceTrack("copy");
                // Arguments land under the columns, rows, this-column, this-row and factor keys in
                // that order; the object comparison below needs them stored as int and double
                // exactly.
                Global.SaveInfoToTrack(tile, 4, 3, 2, 1, 0.25);
                // Without effects, the copy gets the grid values, the valid flag false, the 3D
                // flag true and no effects list.
                Global.CopyInfoFromTrack(copy, tile, false);

                Guid[] grid = { Global.columnsGuid, Global.rowsGuid, Global.thisColumnGuid, Global.thisRowGuid, Global.factorGuid };
                Assert.Equal(new object[] { 4, 3, 2, 1, 0.25 }, grid.Select(copy.CustomData.GetObject));
                Assert.False((bool)copy.CustomData.GetObject(Global.validTrackGuid));
                Assert.True((bool)copy.CustomData.GetObject(Global.threeDimTrackGuid));
                Assert.Null(copy.CustomData.GetObject(Global.effectsGuid));

                // Each call appends to two lists, ids under effectsGuid and presets under
                // presetsGuid, which stay in step by position.
                Global.SaveEffectDataToTrack(tile, "uid1", "p1");
                Global.SaveEffectDataToTrack(tile, "uid2", "p2");
                Global.CopyInfoFromTrack(copy, tile, true);
                Assert.Equal(new[] { "uid1", "uid2" }, (List<string>)copy.CustomData.GetObject(Global.effectsGuid));
                Assert.Equal(new[] { "p1", "p2" }, (List<string>)copy.CustomData.GetObject(Global.presetsGuid));

                // Clearing removes the grid values and both flags but leaves the effects list in
                // place.
                Global.ClearInfoFromTrack(tile);
                Assert.All(grid.Concat(new[] { Global.validTrackGuid, Global.threeDimTrackGuid }), key => Assert.Null(tile.CustomData.GetObject(key)));
                Assert.Equal(new[] { "uid1", "uid2" }, (List<string>)tile.CustomData.GetObject(Global.effectsGuid));
            }
        }
    }
}
