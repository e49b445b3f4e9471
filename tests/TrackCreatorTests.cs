/*
 * Drives a test host through the dock to build a 4 by 3 grid twice, then checks the track layout,
 * the single muted group, each tile's first keyframe position and event, and that both runs share
 * one media pool item.
 */
using System.Collections.Generic;
using System.Linq;
using ScriptPortal.Vegas;
using Xunit;

namespace ZalvaRa.Tests
{
    public class TrackCreatorTests
    {
        [Fact]
        public void GridThroughTheTabMakesBusTilesSeparatorAndOneMutedGroup()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                TrackGroup group = host.CreateTracks(4, 3, 10);

                Assert.Equal(14, host.Project.Tracks.Count);
                Assert.Equal(" - - - - - - ", host.Project.Tracks[0].Name);
                Assert.Equal("Grid - Buss", host.Project.Tracks[1].Name);
                Assert.Single(host.Project.TrackGroups);
                Assert.Equal("4 by 3 - Grid", group.Name);
                Assert.True(group.Mute);
                // The group holds 13 tracks: the 12 tiles plus one more, so the separator is not
                // among them.
                Assert.Equal(13, group.Count);
                List<VideoTrack> tiles = Host.Tiles(group);
                Assert.Equal(12, tiles.Count);
                // Distinct keeps first-seen order, so the order of the expected values is checked
                // too: columns 480 apart, rows 360 apart.
                Assert.Equal(new double[] { -720, -240, 240, 720 }, tiles.Select(t => t.TrackMotion.MotionKeyframes[0].PositionX).Distinct());
                Assert.Equal(new double[] { 360, 0, -360 }, tiles.Select(t => t.TrackMotion.MotionKeyframes[0].PositionY).Distinct());
                Assert.All(tiles, tile => Assert.Single(tile.Events));

                // A second grid adds a second group but leaves the media pool at one "Red" item.
                host.CreateTracks(4, 3, 10);
                Media red = Assert.Single(host.Project.MediaPool);
                Assert.Equal("Red", red.Generator.Preset);
                Assert.Equal(2, host.Project.TrackGroups.Count);
            }
        }
    }
}
