/*
 * Drives the Animate tab of the dock through its private controls on a 4 by 3 grid of tiles, then
 * checks the motion keyframes, fade envelope points, FX child tracks and messages that each
 * animation leaves behind. Each test builds a Host and calls Group to make the grid and its
 * videos. It then selects one video and calls Animate, which sets the cursor, clicks the animate
 * button and returns the texts of the messages shown, so an empty list means the run raised none.
 * Times are compared after Rounded cuts them to six decimals. A tile's ripple offset is the
 * distance of its rest keyframe's position from the centre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;

namespace ZalvaRa.Tests
{
    public class AnimateTests
    {
        /// <summary>
        /// Each pair is a label and the control that must share its table row, be more than 50 wide
        /// and start at or right of the label's right edge. The last pair checks the delete button
        /// against its choice box.
        /// </summary>
        [Fact]
        public void AnimateTabLaysOutEachChoiceBoxAndTheDeleteButtonRightOfItsLabel()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                FormTrackAnimator form = host.TabForm<FormTrackAnimator>("Animate");
                // Layout runs first so the bounds read below are the ones after layout.
                form.PerformLayout();
                foreach (string[] pair in new[] { new[] { "labelAnimationTarget", "comboAnimationTarget" }, new[] { "labelAnimationStyle", "comboAnimationStyle" },
                    new[] { "labelCenterpoint", "comboCenterpoint" }, new[] { "labelTransition", "comboTransition" }, new[] { "comboDeleteKeyframes", "bDeleteKeyframes" } })
                {
                    Control label = Host.Field<Control>(form, pair[0]), box = Host.Field<Control>(form, pair[1]);
                    Assert.Equal(form.GetPositionFromControl(label).Row, form.GetPositionFromControl(box).Row);
                    Assert.True(box.Width > 50 && box.Left >= label.Right, pair[1] + " at " + box.Bounds + ", " + pair[0] + " at " + label.Bounds);
                }
            }
        }

        [Fact]
        public void PulseAtTheCursorRipplesFromTheCentreOverEveryTileOfTheGroup()
        {
            using (Host host = new Host())
            {
                List<VideoTrack> tiles = Group(host, new Media("a.mp4"), null, 2000);
                // Events[1] is the video Group added at 2000, since Events[0] precedes it;
                // selecting it gives the animation its source.
                tiles[0].Events[1].Selected = true;
                FormTrackAnimator form = host.TabForm<FormTrackAnimator>("Animate");
                // These trackbar values give the 2x, 0.5x and 2x factors that the comment below
                // names.
                Host.Field<TrackBar>(form, "amplitudeTrackBar").Value = 8;
                Host.Field<TrackBar>(form, "movingSpeedTrackBar").Value = 2;
                Host.Field<TrackBar>(form, "animationSpeedTrackBar").Value = 8;

                Assert.Empty(Animate(host, TrackAnimator.AnimationType.Pulse, 4000));

                // amplitude 2x, movement 0.5x (offset = distance / 0.5), animation 2x (1000 / 2)
                Assert.All(tiles, tile =>
                {
                    TrackMotionKeyframe rest = tile.TrackMotion.MotionKeyframes[0];
                    // The peak comes later the farther the tile rests from the centre. With
                    // movement at 0.5x the delay is the distance divided by 0.5, so a distance of
                    // 240 puts the peak at 4000 + 480 = 4480.
                    double emphasis = 4000 + Math.Sqrt(rest.PositionX * rest.PositionX + rest.PositionY * rest.PositionY) / 0.5;
                    // There are five keyframes: the rest one at 0, then 500 before, 166.5 before,
                    // at, and 500 after the peak. The 500 is 1000 divided by the 2x animation
                    // speed.
                    Assert.Equal(Rounded(new[] { 0, emphasis - 500, emphasis - 166.5, emphasis, emphasis + 500 }), Times(tile));
                    // The four added keyframes' width relative to the rest width is unchanged,
                    // shrunk to 0.96, grown to 1.10, then back to 1, each rounded to six places;
                    // height follows the same pattern.
                    Assert.Equal(new[] { 1, 0.96, 1.10, 1 }, tile.TrackMotion.MotionKeyframes.Skip(1).Select(k => Math.Round(k.Width / rest.Width, 6)));
                    Assert.Equal(new[] { 1, 0.96, 1.10, 1 }, tile.TrackMotion.MotionKeyframes.Skip(1).Select(k => Math.Round(k.Height / rest.Height, 6)));
                });
                // MID CL sits 240 from the centre, TOP LL sqrt(720² + 360²) = 805
                Assert.Equal(4480, tiles[5].TrackMotion.MotionKeyframes[3].Position.ToMilliseconds(), 6);
                // 805 divided by 0.5 is about 1609.97, so the first tile's peak lands near
                // 5609.97, checked to two places.
                Assert.Equal(5609.97, tiles[0].TrackMotion.MotionKeyframes[3].Position.ToMilliseconds(), 2);
            }
        }

        [Fact]
        public void SelectedVideosAnimateTheirOwnTracksAndSelectedMediaEveryTrackHoldingIt()
        {
            using (Host host = new Host())
            {
                Media a = new Media("a.mp4");
                List<VideoTrack> tiles = Group(host, a, new Media("b.mp4"), 2000);
                // This track is outside the grid but holds the same media a, so only the media
                // target reaches it.
                VideoTrack outside = new VideoTrack(host.Project, host.Project.Tracks.Count, "outside");
                host.Project.Tracks.Add(outside);
                outside.AddVideoEvent(Timecode.FromMilliseconds(2000), Timecode.FromMilliseconds(4000)).AddTake(a.GetVideoStreamByIndex(0));
                // The selected video is on tile 1, whose media is a.
                tiles[1].Events[1].Selected = true;
                FormTrackAnimator form = host.TabForm<FormTrackAnimator>("Animate");

                // Target index 1 animates only the track of the selected video, so tile 1 gets the
                // rest keyframe plus four while every other track keeps one.
                Host.Field<ComboBox>(form, "comboAnimationTarget").SelectedIndex = 1;
                Assert.Empty(Animate(host, TrackAnimator.AnimationType.Pulse, 4000));
                Assert.Equal(new[] { 1, 5, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, tiles.Append(outside).Select(t => t.TrackMotion.MotionKeyframes.Count));

                Host.Field<ComboBox>(form, "comboAnimationTarget").SelectedIndex = 2;
                // Index 2 animates every track holding the selected video's media: the first six
                // tiles and the outside track, as the last six hold b. Tile 1, already pulsed at
                // this cursor, still counts five.
                Assert.Empty(Animate(host, TrackAnimator.AnimationType.Pulse, 4000));
                Assert.Equal(new[] { 5, 5, 5, 5, 5, 5, 1, 1, 1, 1, 1, 1, 5 }, tiles.Append(outside).Select(t => t.TrackMotion.MotionKeyframes.Count));
                // The outside track's pulse is centred on the cursor itself with no ripple delay:
                // 1000 before, about 333 before, at 4000, and 1000 after, with the trackbars at
                // their defaults.
                Assert.Equal(new[] { 0, 3000, 3667, 4000, 5000.0 }, Times(outside));
            }
        }

        [Fact]
        public void FlashBangAddsAWhiteFXChildPerTileAndFadesTheTileAndAsksBeforeReusingIt()
        {
            using (Host host = new Host())
            {
                List<VideoTrack> tiles = Group(host, new Media("a.mp4"), null, 2000);
                tiles[0].Events[1].Selected = true;

                // FlashBang leaves tile motion alone. It puts a white generated clip on a new FX
                // child under each tile and dips the tile's fade envelope.
                Assert.Empty(Animate(host, TrackAnimator.AnimationType.FlashBang, 4000));

                // Exactly one media in the pool carries this tape name, and its generator uses the
                // White preset.
                Media white = host.Project.MediaPool.Single(media => media.TapeName == "Color for Flashbang Effect");
                Assert.Equal("White", white.Generator.Preset);
                // One FX child per tile takes the track count to 26.
                Assert.Equal(26, host.Project.Tracks.Count);
                Assert.All(tiles, tile =>
                {
                    // The FX child sits directly below its tile at nesting level 2, is marked true
                    // under Global.fxGuid, and shares the tile's track group.
                    VideoTrack fx = (VideoTrack)host.Project.Tracks[tile.Index + 1];
                    Assert.Equal(tile.Name + " - FX", fx.Name);
                    Assert.Equal(2, fx.CompositeNestingLevel);
                    Assert.True((bool)fx.CustomData.GetObject(Global.fxGuid));
                    Assert.Same(host.Project.GetTrackGroupOfTrack(tile.Index), host.Project.GetTrackGroupOfTrack(fx.Index));
                    TrackEvent flash = Assert.Single(fx.Events);
                    Assert.Same(white, flash.ActiveTake.Media);

                    TrackMotionKeyframe rest = tile.TrackMotion.MotionKeyframes[0];
                    double offset = Math.Sqrt(rest.PositionX * rest.PositionX + rest.PositionY * rest.PositionY);
                    // 1000 / animation speed on each side of the cursor, moved by the tile's offset
                    Assert.Equal(Rounded(new[] { 3000 + offset, 5000 + offset }), Rounded(new[] { flash.Start.ToMilliseconds(), flash.End.ToMilliseconds() }));
                    Envelope fade = tile.Envelopes.FindByType(EnvelopeType.Fade);
                    // Fade points fall at the clip start, about 667 later, at the shifted cursor
                    // and at the clip end. The tile dims to 0.75 only at the shifted cursor.
                    Assert.Equal(Rounded(new[] { 3000 + offset, 3667 + offset, 4000 + offset, 5000 + offset }), Rounded(fade.Points.Select(p => p.X.ToMilliseconds())));
                    Assert.Equal(new[] { 1, 1, 0.75, 1 }, fade.Points.Select(p => p.Y));
                    Assert.Single(tile.TrackMotion.MotionKeyframes);
                });

                // A second FlashBang at the same cursor finds the FX children already in use and
                // asks first. Answering Yes goes on without adding tracks.
                List<string> texts = Animate(host, TrackAnimator.AnimationType.FlashBang, 4000, DialogResult.Yes);

                Assert.Equal(new[] { "Existing FX tracks for 12 Videotracks are already in use. FX may be comlimentary or conflicting.\n\n" +
                    "Use tracks anyway and proceed to add animation?" }, texts);
                Assert.Equal(26, host.Project.Tracks.Count);
                TrackEvent stretched = Assert.Single(host.Project.Tracks[tiles[5].Index + 1].Events);
                // Tile 5 sits 240 from the centre. Its reused child still holds a single clip, now
                // running from 3000 to the earlier end of 5240.
                Assert.Equal(new[] { 3000, 5240.0 }, new[] { stretched.Start.ToMilliseconds(), stretched.End.ToMilliseconds() });
                // The second run leaves tile 5 with four fade points, no more than the first.
                Assert.Equal(4, tiles[5].Envelopes.FindByType(EnvelopeType.Fade).Points.Count);
            }
        }

        [Fact]
        public void FlashBangFindsOrAddsTheFXChildAnywhereInATilesFamily()
        {
            using (Host host = new Host())
            {
                // Each tile gets videos at 2000 and 6000.
                List<VideoTrack> tiles = Group(host, new Media("a.mp4"), null, 2000, 6000);
                tiles[0].Events[1].Selected = true;
                // the last tile's family of one plain child ends the project
                VideoTrack lastChild = Child(host, tiles[11].Index + 1, "last child");

                Assert.Empty(Animate(host, TrackAnimator.AnimationType.FlashBang, 4000));
                // The FX child goes directly under the last tile, ahead of the plain child, which
                // stays last and gets no clip.
                Assert.True((bool)host.Project.Tracks[tiles[11].Index + 1].CustomData.GetObject(Global.fxGuid));
                Assert.Same(lastChild, host.Project.Tracks[host.Project.Tracks.Count - 1]);
                Assert.Empty(lastChild.Events);

                // a plain child put above the first tile's FX child
                Child(host, tiles[0].Index + 1, "first child");
                // At cursor 8000 the first tile's FX child, now at Index + 2, is found and reused
                // rather than duplicated, and it gets a second clip.
                Assert.Empty(Animate(host, TrackAnimator.AnimationType.FlashBang, 8000));
                VideoTrack fx = (VideoTrack)host.Project.Tracks[tiles[0].Index + 2];
                // The first tile rests 720 and 360 from the centre, about 805 away.
                double offset = Math.Sqrt(720 * 720 + 360 * 360);
                // The child holds two clips, 3000 to 5000 and 7000 to 9000, each moved by that
                // offset.
                Assert.Equal(Rounded(new[] { 3000 + offset, 5000 + offset, 7000 + offset, 9000 + offset }), Rounded(Spans(fx)));
            }
        }

        /// <summary>
        /// Inserts a track at the given index at nesting level 2, the level FX children also get,
        /// so it counts as a child of the track above it. No CustomData is set, so it carries no FX
        /// mark.
        /// </summary>
        static VideoTrack Child(Host host, int index, string name)
        {
            VideoTrack child = new VideoTrack(host.Project, index, name) { CompositeNestingLevel = 2 };
            host.Project.Tracks.Add(child);
            return child;
        }

        [Fact]
        public void FlashBangToBeatCentresEachWhiteClipOnItsTilesDip()
        {
            using (Host host = new Host())
            {
                List<VideoTrack> tiles = Group(host, new Media("a.mp4"), null, 2000);
                tiles[0].Events[1].Selected = true;
                Host.Field<ComboBox>(host.TabForm<FormTrackAnimator>("Animate"), "comboAnimationStyle").SelectedIndex = 2;

                Assert.Empty(Animate(host, TrackAnimator.AnimationType.FlashBang, 5000));

                Assert.All(tiles, tile =>
                {
                    TrackEvent flash = Assert.Single(host.Project.Tracks[tile.Index + 1].Events);
                    // The lowest fade point is the dip. The white clip's midpoint must land on it
                    // to six places.
                    EnvelopePoint dip = tile.Envelopes.FindByType(EnvelopeType.Fade).Points.OrderBy(p => p.Y).First();
                    Assert.Equal(Math.Round(dip.X.ToMilliseconds(), 6), Math.Round((flash.Start + flash.End).ToMilliseconds() / 2, 6));
                });
            }
        }

        [Fact]
        public void FxTransitionsOverlapTheCutKeepTheOuterEndsAndFollowTheMoveWithOFXKeyframes()
        {
            using (Host host = new Host())
            {
                // Each tile gets videos at 1000, 5000 and 10000, each 4000 long; the Spans check
                // below also expects an event from 0 to 1000 ahead of them.
                List<VideoTrack> tiles = Group(host, new Media("a.mp4"), null, 1000, 5000, 10000);
                // B is the video at 5000, between A at 1000 and C at 10000.
                VideoEvent b = (VideoEvent)tiles[0].Events[2];
                b.Selected = true;
                // An OFX plug-in with one double parameter is registered so that B can carry the
                // keyframed values 0, 1000 and 2000 at those times.
                host.Vegas.VideoFX.Add(new PlugInNode("Test", "{test:ofx}", true, new OFXDoubleParameter("Amount", 0)));
                OFXDoubleParameter amount = (OFXDoubleParameter)b.Effects.AddEffect(host.Vegas.VideoFX.FindChildByName("Test")).OFXEffect.Parameters[0];
                foreach (int ms in new[] { 0, 1000, 2000 })
                    amount.SetValueAtTime(Timecode.FromMilliseconds(ms), ms);
                FormTrackAnimator form = host.TabForm<FormTrackAnimator>("Animate");
                // With rbStatic chosen every tile gets the same times and no ripple offset, which
                // lets one Spans check below cover all tiles.
                Host.Click(Host.Field<RadioButton>(form, "rbStatic"));
                ComboBox transition = Host.Field<ComboBox>(form, "comboTransition");

                // "From last (fx)" at B's start: B starts 100 earlier, its keys follow, A ends 100 later
                transition.SelectedIndex = 4;
                Assert.Empty(Animate(host, TrackAnimator.AnimationType.Pulse, 5000));
                // "Into next (fx)" inside B: B ends 100 after the cut, C starts 100 before it
                transition.SelectedIndex = 2;
                Assert.Empty(Animate(host, TrackAnimator.AnimationType.Pulse, 8000));

                // Event 0 is unchanged. A ends at 5100, B runs 4900 to 8100, and C starts at 7900
                // but still ends at 14000.
                Assert.All(tiles, tile => Assert.Equal(new[] { 0, 1000, 1000, 5100, 4900, 8100, 7900, 14000.0 }, Spans(tile)));
                // B's effect key at 0 stays, while the keys at 1000 and 2000 land at 1100 and
                // 2100.
                Assert.Equal(new[] { 0, 1100, 2100.0 }, amount.Keyframes.Select(k => k.Time.ToMilliseconds()));
            }
        }

        [Fact]
        public void DeleteKeyframesInSelectionKeepsOtherAnimationsAndWholeTimelineLeavesOnlyTheFirst()
        {
            using (Host host = new Host())
            {
                List<VideoTrack> tiles = Group(host, new Media("a.mp4"), null, 2000, 7000);
                tiles[0].Events[1].Selected = true;
                // Pulse and FlashBang run at 4000 and again at 9000. FlashBang adds no motion
                // keyframes, so each tile ends with the rest keyframe plus four per pulse, nine in
                // all.
                foreach (double cursor in new[] { 4000.0, 9000 })
                {
                    Assert.Empty(Animate(host, TrackAnimator.AnimationType.Pulse, cursor));
                    Assert.Empty(Animate(host, TrackAnimator.AnimationType.FlashBang, cursor));
                }
                Assert.All(tiles, tile => Assert.Equal(9, tile.TrackMotion.MotionKeyframes.Count));
                FormTrackAnimator form = host.TabForm<FormTrackAnimator>("Animate");

                // The default choice deletes only what lies within the selected video from 2000 to
                // 6000. The rest keyframe stays, along with the 9000 run's four motion keyframes
                // and four fade points.
                Assert.Empty(Host.Answering(() => Host.Click(Host.Field<Button>(form, "bDeleteKeyframes"))));

                Assert.All(tiles, tile =>
                {
                    Assert.Equal(0, tile.TrackMotion.MotionKeyframes[0].Position.ToMilliseconds());
                    Assert.All(tile.TrackMotion.MotionKeyframes.Skip(1), k => Assert.True(k.Position.ToMilliseconds() > 7000));
                    Assert.Equal(4, tile.TrackMotion.MotionKeyframes.Count - 1);
                    Envelope fade = tile.Envelopes.FindByType(EnvelopeType.Fade);
                    Assert.Equal(4, fade.Points.Count);
                    Assert.All(fade.Points, p => Assert.True(p.X.ToMilliseconds() > 7000));
                });

                // Choice 1 clears the whole timeline, leaving only the rest keyframe and an empty
                // fade envelope.
                Host.Field<ComboBox>(form, "comboDeleteKeyframes").SelectedIndex = 1;
                Assert.Empty(Host.Answering(() => Host.Click(Host.Field<Button>(form, "bDeleteKeyframes"))));

                Assert.All(tiles, tile =>
                {
                    TrackMotionKeyframe rest = Assert.Single(tile.TrackMotion.MotionKeyframes);
                    Assert.Equal(622.222222, rest.Width, 6);
                    Assert.Empty(tile.Envelopes.FindByType(EnvelopeType.Fade).Points);
                });
            }
        }

        [Fact]
        public void MarkerModesPulseAtTheMarkersStrictlyInsideTheLoopOrTheSelectedVideo()
        {
            using (Host host = new Host())
            {
                List<VideoTrack> tiles = Group(host, new Media("a.mp4"), null, 2000, 7000);
                tiles[0].Events[1].Selected = true;
                // Markers sit at 2000, 3000, 8000 and 11000. The loop runs 3000 to 11000 and the
                // selected video 2000 to 6000.
                foreach (double position in new[] { 2000.0, 3000, 8000, 11000 })
                    host.Project.Markers.Add(new Marker(Timecode.FromMilliseconds(position)));
                host.Vegas.Transport.LoopRegionStart = Timecode.FromMilliseconds(3000);
                host.Vegas.Transport.LoopRegionLength = Timecode.FromMilliseconds(8000);
                FormTrackAnimator form = host.TabForm<FormTrackAnimator>("Animate");
                Host.Click(Host.Field<RadioButton>(form, "rbStatic"));
                CheckBox mode = Host.Field<CheckBox>(form, "animationModeCheckBox");

                // The first click picks the loop mode, where the cursor is ignored. Only 8000 is
                // strictly inside the loop, because 3000 and 11000 sit on its ends.
                Host.Click(mode);
                Assert.Equal("At Markers in Loop", mode.Text);
                Assert.Empty(Animate(host, TrackAnimator.AnimationType.Pulse, 0));
                Assert.All(tiles, tile => Assert.Equal(new[] { 0, 7000, 7667, 8000, 9000.0 }, Times(tile)));

                // The second click picks the video mode. Only 3000 is strictly inside 2000 to
                // 6000, and the pulse at 8000 from the loop run stays.
                Host.Click(mode);
                Assert.Equal("At Markers during Video", mode.Text);
                Assert.Empty(Animate(host, TrackAnimator.AnimationType.Pulse, 0));
                Assert.All(tiles, tile => Assert.Equal(new[] { 0, 2000, 2667, 3000, 4000, 7000, 7667, 8000, 9000.0 }, Times(tile)));

                // FlashBang's white clip spans the selected video
                Assert.Empty(Animate(host, TrackAnimator.AnimationType.FlashBang, 0));
                Assert.All(tiles, tile => Assert.Equal(new[] { 2000, 6000.0 }, Spans(host.Project.Tracks[tile.Index + 1])));
            }
        }

        [Fact]
        public void Pulse3DWithCompositingSwitchesTheWholeFamilyAndOtherTypesAreNotImplemented()
        {
            using (Host host = new Host())
            {
                List<VideoTrack> tiles = Group(host, new Media("a.mp4"), null, 2000, 6000);
                tiles[0].Events[1].Selected = true;
                FormTrackAnimator form = host.TabForm<FormTrackAnimator>("Animate");
                CheckBox compositing = Host.Field<CheckBox>(form, "compositingModeCheckBox");
                Host.Click(compositing);
                Assert.Equal("Use compositing", compositing.Text);
                Host.Field<ComboBox>(form, "comboTransition").SelectedIndex = 1;
                // Tracks[1] is the group's parent track and the last tile is the last track, so
                // the changed family is the parent plus all twelve tiles.
                VideoTrack bus = (VideoTrack)host.Project.Tracks[1];
                Assert.Same(tiles[11], host.Project.Tracks[host.Project.Tracks.Count - 1]);

                List<string> texts = Animate(host, TrackAnimator.AnimationType.Pulse3D, 4000);

                Assert.Equal(new[] { "Some Tracks had to be changed to a different CompositeMode. If this was undesired, undo this action.\nList of Tracks:\n\n" +
                    string.Join(Environment.NewLine, tiles.Prepend(bus).Select(t => t.Name)) }, texts);
                Assert.All(tiles.Prepend(bus), t => Assert.Equal(CompositeMode.ThreeD, t.CompositeMode));
                Assert.Equal(CompositeMode.ThreeD, bus.ParentCompositeMode);
                VideoTrack midCL = tiles[5];
                // Depth is the mean of the rest width and height divided by 8. The tile moves to
                // 0.2 depth, then to -depth at the peak, then back to 0.
                double depth = (midCL.TrackMotion.MotionKeyframes[0].Width + midCL.TrackMotion.MotionKeyframes[0].Height) / 2 / 8;
                // Tile 5 peaks 240 after the cursor.
                Assert.Equal(new[] { 0, 3240, 3907, 4240, 5240.0 }, Times(midCL));
                Assert.Equal(Rounded(new[] { 0, 0, depth * 0.2, -depth, 0 }), Rounded(midCL.TrackMotion.MotionKeyframes.Select(k => k.PositionZ)));
                // "Into next": the video ends and the next one starts at the tile's shifted cut
                Assert.Equal(new[] { 2000, 4240, 4240, 10000.0 }, new[] { midCL.Events[1].Start, midCL.Events[1].End, midCL.Events[2].Start, midCL.Events[2].End }.Select(t => t.ToMilliseconds()));

                // These three types return only the not-implemented message, and each tile keeps
                // the five keyframes from the Pulse3D run.
                foreach (TrackAnimator.AnimationType type in new[] { TrackAnimator.AnimationType.SpeedRamp, TrackAnimator.AnimationType.ZoomRamp, TrackAnimator.AnimationType.Bahnboard })
                    Assert.Equal(new[] { "Animation not implemented yet" }, Animate(host, type, 8000));
                Assert.All(tiles, tile => Assert.Equal(5, tile.TrackMotion.MotionKeyframes.Count));
            }
        }

        /// <summary>A 4 by 3 grid whose tiles each hold a 4 s video at every start (other media on the last six).</summary>
        static List<VideoTrack> Group(Host host, Media media, Media other, params double[] starts)
        {
            // Group opens the dock itself, so tests that call it need no OpenDock of their own.
            host.OpenDock();
            List<VideoTrack> tiles = Host.Tiles(host.CreateTracks(4, 3, 10));
            // Tiles 0 to 5 get media, and tiles 6 to 11 get other when it is given, so tests can
            // tell the halves apart by media.
            for (int i = 0; i < tiles.Count; i++)
                foreach (double start in starts)
                    tiles[i].AddVideoEvent(Timecode.FromMilliseconds(start), Timecode.FromMilliseconds(4000))
                        .AddTake((other != null && i >= 6 ? other : media).GetVideoStreamByIndex(0));
            return tiles;
        }

        /// <summary>
        /// Sets the cursor, picks the animation type by casting its enum value to the list index,
        /// then clicks animate, giving answer to any message. The list order must therefore match
        /// the enum. The texts of the messages shown are returned.
        /// </summary>
        static List<string> Animate(Host host, TrackAnimator.AnimationType type, double cursor, DialogResult answer = DialogResult.OK)
        {
            FormTrackAnimator form = host.TabForm<FormTrackAnimator>("Animate");
            host.Vegas.Transport.CursorPosition = Timecode.FromMilliseconds(cursor);
            Host.Field<ListBox>(form, "animationTypeListBox").SelectedIndex = (int)type;
            return Host.Answering(() => Host.Click(Host.Field<Button>(form, "bAnimateTracks")), answer);
        }

        /// <summary>The start and end of each event of the track, in milliseconds.</summary>
        static IEnumerable<double> Spans(Track track)
        {
            return track.Events.SelectMany(e => new[] { e.Start.ToMilliseconds(), e.End.ToMilliseconds() });
        }

        /// <summary>
        /// Returns the motion keyframe times in milliseconds, rounded.
        /// </summary>
        static double[] Times(VideoTrack track)
        {
            return Rounded(track.TrackMotion.MotionKeyframes.Select(k => k.Position.ToMilliseconds()));
        }

        /// <summary>
        /// Rounding to six decimals absorbs floating noise in the time arithmetic so that exact
        /// array comparisons hold.
        /// </summary>
        static double[] Rounded(IEnumerable<double> values)
        {
            return values.Select(value => Math.Round(value, 6)).ToArray();
        }
    }
}
