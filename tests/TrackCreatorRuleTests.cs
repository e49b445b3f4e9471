/*
 * These tests check TrackCreator's layout rules on a 1920 x 1080 frame without a host project.
 * They cover tile positions for each pattern (x rightward and y upward from the frame centre),
 * scales, feature-area sizes, tile sizes after the border, row and column names, and which grid
 * cells an interlaced pattern skips.
 */
using System;
using System.Linq;
using Xunit;
using P = ZalvaRa.TrackCreator.Pattern;

namespace ZalvaRa.Tests
{
    public class TrackCreatorRuleTests
    {
        static readonly int[] HD = { 1920, 1080 };

        /// <summary>
        /// GetPositions returns the x values, then the y values; rounding to 4 places absorbs
        /// floating error from the divisions.
        /// </summary>
        static void Positions(double[] xs, double[] ys, double[][] positions)
        {
            Assert.Equal(xs, positions[0].Select(x => Math.Round(x, 4)));
            Assert.Equal(ys, positions[1].Select(y => Math.Round(y, 4)));
        }

        [Fact]
        public void GridPositionsFollowEachPatternsStepsAndCounts()
        {
            // GridTriple fits three columns of four (shifter 2) but not three rows of two
            Positions(new[] { -240.0, 240 }, new[] { 270.0, -270 }, TrackCreator.GetPositions(HD, new[] { 4, 2 }, P.GridTriple));
            // DiamondGrid 4 x 3 steps 1920 / 4 = 480 and 1080 / 3 = 360, edges included, giving 5
            // x values and 4 y values.
            Positions(new[] { -960.0, -480, 0, 480, 960 }, new[] { 540.0, 180, -180, -540 }, TrackCreator.GetPositions(HD, new[] { 4, 3 }, P.DiamondGrid));
            // DiamondBorderGrid 4 x 4 keeps only the inner points, stepping 480 and 1080 / 4 =
            // 270.
            Positions(new[] { -480.0, 0, 480 }, new[] { 270.0, 0, -270 }, TrackCreator.GetPositions(HD, new[] { 4, 4 }, P.DiamondBorderGrid));
            // Brickwall steps half a 480 cell, so 9 x values run from -960 to 960.
            double[] halfSteps = Enumerable.Range(0, 9).Select(i => -960 + 240.0 * i).ToArray();
            Positions(halfSteps, new[] { 360.0, 0, -360 }, TrackCreator.GetPositions(HD, new[] { 4, 3 }, P.Brickwall));
            // Brickwall2 steps half a 360 row, giving 7 y values.
            Positions(halfSteps, new[] { 540.0, 360, 180, 0, -180, -360, -540 }, TrackCreator.GetPositions(HD, new[] { 4, 3 }, P.Brickwall2));
            // TriangleGrid takes half the divider rounded up: 5 columns give 3 of 768
            Positions(new[] { -576.0, 192, 960 }, new[] { 180.0, -540 }, TrackCreator.GetPositions(HD, new[] { 5, 3 }, P.TriangleGrid));
            // TriangleRows keeps the 480 column step with edges, but only two y values.
            Positions(new[] { -960.0, -480, 0, 480, 960 }, new[] { 180.0, -540 }, TrackCreator.GetPositions(HD, new[] { 4, 3 }, P.TriangleRows));
            Positions(new[] { -480.0, 480 }, new[] { 540.0, 180, -180, -540 }, TrackCreator.GetPositions(HD, new[] { 4, 3 }, P.TriangleColumns));
        }

        [Fact]
        public void FeaturePositionsSitAtQuartersOfTheFeatureArea()
        {
            // 6 x 6 cells of 320 x 180 leave a feature area of 1280 x 720
            int[] six = { 6, 6 };
            Positions(new[] { 0.0 }, new[] { 0.0 }, TrackCreator.GetPositions(HD, six, P.FeatureAuto));
            // FeatureGrid sits at a quarter of the 1280 x 720 area: 1280 / 4 = 320, 720 / 4 = 180.
            Positions(new[] { -320.0, 320 }, new[] { 180.0, -180 }, TrackCreator.GetPositions(HD, six, P.FeatureGrid));
            Positions(new[] { 0.0 }, new[] { 180.0, -180 }, TrackCreator.GetPositions(HD, six, P.FeatureHSplit));
            Positions(new[] { -320.0, 320 }, new[] { 0.0 }, TrackCreator.GetPositions(HD, six, P.FeatureVSplit));
            Positions(new[] { -320.0, 0, 320 }, new[] { 180.0, 0, -180 }, TrackCreator.GetPositions(HD, six, P.DiamondFeature));
        }

        [Fact]
        public void ScalesAndSizesTakeTheBorderOffPerPattern()
        {
            // Brickwall scale is one cell, 1920 / 4 by 1080 / 3; TriangleColumns doubles it to 960
            // x 720.
            Assert.Equal(new[] { 480.0, 360 }, TrackCreator.GetScale(HD, new[] { 4, 3 }, P.Brickwall));
            Assert.Equal(new[] { 960.0, 720 }, TrackCreator.GetScale(HD, new[] { 4, 3 }, P.TriangleColumns));

            // Feature area: under 10 cells one is left on each side, from 10 on two; 2 leaves none
            Assert.Equal(new[] { 1280.0, 1280 }, TrackCreator.GetFeatureSize(new[] { 6, 12 }, new[] { 320.0, 160 }));
            // 9 cells lose 2: (9 - 2) x 100 = 700; 10 cells lose 4: (10 - 4) x 100 = 600.
            Assert.Equal(new[] { 700.0, 600 }, TrackCreator.GetFeatureSize(new[] { 9, 10 }, new[] { 100.0, 100 }));
            Assert.Equal(new[] { 0.0, 0 }, TrackCreator.GetFeatureSize(new[] { 2, 2 }, new[] { 960.0, 540 }));

            int[] six = { 6, 6 };
            double[] cell = { 320, 180 };
            // The 10 border is taken once off each cell dimension: 320 - 10 = 310, 180 - 10 = 170.
            Assert.Equal(new[] { 310.0, 170 }, TrackCreator.GetSize(cell, 10, six, P.Brickwall2));
            Assert.Equal(new[] { 310.0, 170 }, TrackCreator.GetSize(cell, 10, six, P.DiamondBorderGrid));
            // FeatureAuto uses the whole 1280 x 720 feature area less the border.
            Assert.Equal(new[] { 1270.0, 710 }, TrackCreator.GetSize(cell, 10, six, P.FeatureAuto));
            // FeatureGrid and DiamondFeature use half the area per tile (640 x 360) less 10;
            // HSplit halves only the height and VSplit only the width.
            Assert.Equal(new[] { 630.0, 350 }, TrackCreator.GetSize(cell, 10, six, P.FeatureGrid));
            Assert.Equal(new[] { 630.0, 350 }, TrackCreator.GetSize(cell, 10, six, P.DiamondFeature));
            Assert.Equal(new[] { 1270.0, 350 }, TrackCreator.GetSize(cell, 10, six, P.FeatureHSplit));
            Assert.Equal(new[] { 630.0, 710 }, TrackCreator.GetSize(cell, 10, six, P.FeatureVSplit));
            // at 16:9 the diamond border splits by sqrt(16/9) = 4/3
            double[] diamond = TrackCreator.GetSize(new[] { 1920.0, 1080 }, 10, six, P.DiamondGrid2);
            // Width loses 10 x 4/3 = 40/3 and height 10 x 3/4 = 7.5.
            Assert.Equal(1920 - 40 / 3.0, diamond[0], 9);
            Assert.Equal(1072.5, diamond[1], 9);
        }

        [Fact]
        public void NamingSchemesLabelRowsAndColumns()
        {
            // Four or more rows are lettered; three, two and one rows get position words.
            Assert.Equal(new[] { "A", "B", "C", "D" }, TrackCreator.CreateNamingSchemeRow(4));
            Assert.Equal(new[] { "TOP", "MID", "BOT" }, TrackCreator.CreateNamingSchemeRow(3));
            Assert.Equal(new[] { "TOP", "BOT" }, TrackCreator.CreateNamingSchemeRow(2));
            Assert.Equal(new[] { "LONG" }, TrackCreator.CreateNamingSchemeRow(1));
            // Six or more columns are numbered; five down to one get position words.
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, TrackCreator.CreateNamingSchemeColumn(6));
            Assert.Equal(new[] { "LL", "CL", "C", "CR", "RR" }, TrackCreator.CreateNamingSchemeColumn(5));
            Assert.Equal(new[] { "LL", "CL", "CR", "RR" }, TrackCreator.CreateNamingSchemeColumn(4));
            Assert.Equal(new[] { "Left", "Center", "Right" }, TrackCreator.CreateNamingSchemeColumn(3));
            Assert.Equal(new[] { "Left Half", "Right Half" }, TrackCreator.CreateNamingSchemeColumn(2));
            Assert.Equal(new[] { "stretched" }, TrackCreator.CreateNamingSchemeColumn(1));

            string[] none = null;
            // Zero rows shows an error and returns an empty, non-null array.
            Assert.Equal(new[] { "Error, negative value for rows." }, Host.Answering(() => none = TrackCreator.CreateNamingSchemeRow(0)));
            Assert.Empty(none);
        }

        [Fact]
        public void InterlaceSkipsMakeCheckerboardsAndBricks()
        {
            // cells (row, column) of a 3 x 2 block, true where skipped
            bool[] Skips(P pattern) =>
                new[] { (0, 0), (0, 1), (1, 0), (1, 1), (2, 0), (2, 1) }.Select(c => TrackCreator.GetInterlaceSkip(c.Item1, c.Item2, pattern)).ToArray();
            // Brickwall skips alternating columns row by row, offsetting each row by one cell;
            // DiamondGrid2 skips the same cells.
            Assert.Equal(new[] { false, true, true, false, false, true }, Skips(P.Brickwall));
            Assert.Equal(Skips(P.Brickwall), Skips(P.DiamondGrid2));
            // DiamondGrid is the opposite checkerboard to Brickwall.
            Assert.Equal(new[] { true, false, false, true, true, false }, Skips(P.DiamondGrid));
            // Brickwall2 skips both cells of the middle row, and the corner cells on the other
            // rows.
            Assert.Equal(new[] { false, true, true, true, true, false }, Skips(P.Brickwall2));
            Assert.All(Skips(P.TriangleRows), Assert.False);
        }
    }
}
