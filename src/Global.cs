/*
 * Shared static helpers for a VEGAS script that stores a grid position (column and row counts,
 * this track's column and row, a factor) on video tracks and edits their motion, compositing and
 * effects. Most helpers read the static Vegas property, and the frame and coordinate helpers read
 * ProjectSettings as width then height, so both must be assigned before use. Per-track data lives
 * in CustomData entries keyed by the Guid fields. SaveInfoToTrack and SaveEffectDataToTrack write
 * them, CopyVideoTrack and CopyInfoFromTrack carry them to a duplicate, SetTrackMotionTo2D/3D read
 * the 3D flag, and CopyEffectsFromTrackInfo replays stored effects onto an event. The rest select
 * tracks and events, walk compositing families by nesting level, convert between frame and
 * centered motion coordinates, and copy or shift OFX parameter values and keyframes.
 */
using ScriptPortal.Vegas;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.Numerics;
using static ZalvaRa.TrackCreator;

namespace ZalvaRa
{
    /// <summary>
    /// All members are static and the class holds no instance state; Vegas and ProjectSettings act
    /// as process-wide values, so every helper works against whichever project and frame size they
    /// last held.
    /// </summary>
    internal class Global
    {
        // FORM COLORS
        public static Color BGColor()
        {
            // Each color helper returns a new fully opaque Color on every call; the alpha of 255
            // keeps form surfaces from blending with what lies behind them.
            return Color.FromArgb(255, 45, 45, 45);    // Gray
        }

        public static Color ButtonColor()
        {
            return Color.FromArgb(255, 70, 70, 70);    // Gray
        }

        public static Color ActiveColor()
        {
            return Color.FromArgb(255, 16, 124, 160);   // Cyan
        }

        public static Color InactiveColor()
        {
            return Color.FromArgb(255, 100, 100, 100);   // Gray
        }

        public static Color TextColor()
        {
            return Color.FromArgb(255, 220, 220, 220);   // White
        }

        public static Color LineColor()
        {
            return Color.FromArgb(255, 150, 150, 150);   // Gray
        }

        public static Color UnmarkedColor()
        {
            return Color.FromArgb(255, 35, 35, 35);   // Gray
        }

        public static Color RedColor()
        {
            return Color.FromArgb(255, 220, 100, 100);   // Red
        }

        // FORM FONTS
        public static System.Drawing.Font Font()
        {
            // Each font helper builds a new Font per call, so every caller gets its own instance
            // to hold and dispose.
            return new System.Drawing.Font("Arial", 10f);
        }

        public static System.Drawing.Font LargeFont()
        {
            return new System.Drawing.Font("Arial", 12f);
        }

        public static System.Drawing.Font BoldItalicFont()
        {
            return new System.Drawing.Font("Arial", 11f, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
        }

        public static System.Drawing.Font BoldFont()
        {
            return new System.Drawing.Font("Arial", 12f, System.Drawing.FontStyle.Bold);
        }

        // CUSTOM DATA GUIDS
        public static readonly Guid patternGuid = new Guid(Encoding.UTF8.GetBytes("LanroTecPattern".PadRight(16)));

        /// <summary>
        /// These keys locate the custom data saved in projects. Each key is built from the UTF-8
        /// bytes of its text, padded with spaces to the 16 bytes a Guid takes. Changing the text
        /// that builds a key stops existing projects from finding their stored values.
        /// </summary>
        public static readonly Guid rowsGuid = new Guid(Encoding.UTF8.GetBytes("LanroTec Rows Y".PadRight(16)));

        /// <summary>
        /// columnsGuid and rowsGuid hold the grid counts, and thisColumnGuid and thisRowGuid hold
        /// the single cell, that SaveInfoToTrack receives; CopyInfoFromTrack carries all four to a
        /// duplicate unchanged.
        /// </summary>
        public static readonly Guid columnsGuid = new Guid(Encoding.UTF8.GetBytes("LanroTec Cols X".PadRight(16)));

        public static readonly Guid factorGuid = new Guid(Encoding.UTF8.GetBytes("LanroTec Factor".PadRight(16)));

        public static readonly Guid thisRowGuid = new Guid(Encoding.UTF8.GetBytes("LanroTecThisRow".PadRight(16)));

        public static readonly Guid thisColumnGuid = new Guid(Encoding.UTF8.GetBytes("LanroTecThisCol".PadRight(16)));

        /// <summary>
        /// A true/false flag that ClearInfoFromTrack deletes together with the grid entries.
        /// </summary>
        public static readonly Guid validTrackGuid = new Guid(Encoding.UTF8.GetBytes("LanroTec Valid ".PadRight(16)));

        /// <summary>
        /// SetTrackMotionTo3D and SetTrackMotionTo2D switch a track in the track-group branch only
        /// when this flag is true; SaveInfoToTrack, SaveInfoToBussTrack and CopyInfoFromTrack each
        /// set it.
        /// </summary>
        public static readonly Guid threeDimTrackGuid = new Guid(Encoding.UTF8.GetBytes("LanroTec3DValid".PadRight(16)));

        public static readonly Guid extendTrackGuid = new Guid(Encoding.UTF8.GetBytes("LanroTec Extend".PadRight(16)));

        /// <summary>
        /// Set by SaveFXInfoToTrack; neither ClearInfoFromTrack nor ClearEffectDataFromTrack
        /// deletes it.
        /// </summary>
        public static readonly Guid fxGuid = new Guid(Encoding.UTF8.GetBytes("LanroTecFXTrack".PadRight(16)));

        /// <summary>
        /// effectsGuid and presetsGuid hold two parallel List&lt;string&gt; values: entry i of the
        /// first is a plug-in unique ID and entry i of the second is the preset name applied to it.
        /// </summary>
        public static readonly Guid effectsGuid = new Guid(Encoding.UTF8.GetBytes("LanroTecEffects".PadRight(16)));

        public static readonly Guid presetsGuid = new Guid(Encoding.UTF8.GetBytes("LanroTecPresets".PadRight(16)));

        /// <summary>
        /// Unlike the other keys, this one tags Media items in the pool rather than tracks;
        /// GenerateColor writes it and GetColorMedia matches on it.
        /// </summary>
        public static readonly Guid colorGuid = new Guid(Encoding.UTF8.GetBytes("LanroTec Colors".PadRight(16)));

        // GLOBAL VARIABLES

        public static int[] ProjectSettings { get; set; }    // Holds the width and height of the project (width, height)

        public static Vegas Vegas { get; set; }             // Instance of the Vegas Instance

        public static bool Debug { get; set; }              // Enable / Disable debug messages

        public static Color BorderColor { get; set; }       // Border color of a divider
        // PUBLIC STATIC FUNCTIONS ======================================

        // Custom Data Saving/Copying Functions
        public static void SaveInfoToTrack(VideoTrack current_track, int columns, int rows, int column, int row, double factor)
        {
            // Writes the whole grid record in one call. The valid and 3D flags are forced to true
            // here, while CopyInfoFromTrack takes validity from its caller.
            current_track.CustomData.SetObject(Global.columnsGuid, columns);
            current_track.CustomData.SetObject(Global.rowsGuid, rows);
            current_track.CustomData.SetObject(Global.thisColumnGuid, column);
            current_track.CustomData.SetObject(Global.thisRowGuid, row);
            current_track.CustomData.SetObject(Global.validTrackGuid, true);
            current_track.CustomData.SetObject(Global.threeDimTrackGuid, true);
            current_track.CustomData.SetObject(Global.factorGuid, factor);
        }

        public static void SaveInfoToBussTrack(VideoTrack current_track)
        {
            // Sets only the 3D flag. The track is then switched along with grid tracks by the
            // track-group branch of SetTrackMotionTo2D/3D, while it carries no grid position.
            current_track.CustomData.SetObject(Global.threeDimTrackGuid, true);
        }

        public static void CopyInfoFromTrack(VideoTrack newTrack, VideoTrack referenceTrack, bool valid)
        {
            if (Debug)
                System.Windows.Forms.MessageBox.Show("Called CopyInfoFromTrack");
            int this_col = Convert.ToInt32(referenceTrack.CustomData.GetObject(Global.thisColumnGuid));
            int this_row = Convert.ToInt32(referenceTrack.CustomData.GetObject(Global.thisRowGuid));
            int columns = Convert.ToInt32(referenceTrack.CustomData.GetObject(Global.columnsGuid));
            int rows = Convert.ToInt32(referenceTrack.CustomData.GetObject(Global.rowsGuid));
            double factor = Convert.ToDouble(referenceTrack.CustomData.GetObject(Global.factorGuid));
            // The as casts yield null when no list is stored under the key; the null check further
            // down then skips both effect entries.
            List<String> effects = referenceTrack.CustomData.GetObject(Global.effectsGuid) as List<string>;
            List<String> presets = referenceTrack.CustomData.GetObject(Global.presetsGuid) as List<string>;

            // Copy Custom Data to New Track
            newTrack.CustomData.SetObject(Global.columnsGuid, columns);
            newTrack.CustomData.SetObject(Global.rowsGuid, rows);
            newTrack.CustomData.SetObject(Global.thisColumnGuid, this_col);
            newTrack.CustomData.SetObject(Global.thisRowGuid, this_row);
            // The valid flag comes from the caller, not from the reference, so a copy can be
            // marked false while the 3D flag is still set to true.
            newTrack.CustomData.SetObject(Global.validTrackGuid, valid);
            newTrack.CustomData.SetObject(Global.factorGuid, factor);
            newTrack.CustomData.SetObject(Global.threeDimTrackGuid, true);
            // Presets are copied under the same test as effects so that the two parallel lists
            // travel together.
            if (effects != null)
            {
                newTrack.CustomData.SetObject(Global.effectsGuid, effects);
                newTrack.CustomData.SetObject(Global.presetsGuid, presets);
            }
        }

        public static void SaveFXInfoToTrack(VideoTrack videoTrack)
        {
            // Sets a single flag and leaves the grid entries untouched.
            videoTrack.CustomData.SetObject(Global.fxGuid, true);
        }

        public static void ClearInfoFromTrack(VideoTrack track)
        {
            // Removes exactly the seven entries SaveInfoToTrack writes. Effect lists and the FX
            // flag survive, so ClearEffectDataFromTrack is needed as well to strip stored effects.
            track.CustomData.DeleteData(Global.thisColumnGuid);
            track.CustomData.DeleteData(Global.thisRowGuid);
            track.CustomData.DeleteData(Global.columnsGuid);
            track.CustomData.DeleteData(Global.rowsGuid);
            track.CustomData.DeleteData(Global.validTrackGuid);
            track.CustomData.DeleteData(Global.factorGuid);
            track.CustomData.DeleteData(Global.threeDimTrackGuid);
        }

        public static void SaveEffectDataToTrack(Track track, String effectUniqueID, String effectPreset)
        {
            List<String> effectsUID;
            List<String> presets;

            // The first stored effect creates both lists; later calls append to the stored ones,
            // so after n calls both lists hold n entries in call order.
            if (track.CustomData.GetObject(Global.effectsGuid) == null)
            {
                effectsUID = new List<string>();
                effectsUID.Add(effectUniqueID);

                presets = new List<string>();
                presets.Add(effectPreset);
            }
            else
            {
                // Appending to the retrieved lists keeps index i of the ID list paired with index
                // i of the preset list, which CopyEffectsFromTrackInfo depends on. This branch
                // expects a presets list to exist whenever an effects list does.
                effectsUID = track.CustomData.GetObject(Global.effectsGuid) as List<string>;
                effectsUID.Add(effectUniqueID);

                presets = track.CustomData.GetObject(Global.presetsGuid) as List<string>;
                presets.Add(effectPreset);
            }

            // Both keys are set on every call to cover the first-effect case, where the lists
            // exist only locally until this point.
            track.CustomData.SetObject(Global.effectsGuid, effectsUID);
            track.CustomData.SetObject(Global.presetsGuid, presets);
        }

        public static void ClearEffectDataFromTrack(Track track)
        {
            // Both lists are deleted together so that the pairing between IDs and presets is never
            // left half removed.
            track.CustomData.DeleteData(Global.effectsGuid);
            track.CustomData.DeleteData(Global.presetsGuid);
        }

        // Track functions
        public static VideoTrack CopyVideoTrack(VideoTrack referenceTrack, bool valid, bool isFXTrack)
        {
            if (Debug)
                System.Windows.Forms.MessageBox.Show("Called CopyVideoTrack");

            // The copy is inserted directly below the reference and named with a " - FX" suffix;
            // e.g. a reference at index 3 named "A" gets "A - FX" at index 4, and later tracks
            // move down one index.
            int newIndex = referenceTrack.Index + 1;
            string name = referenceTrack.Name + " - FX";

            Global.Vegas.Project.Tracks.Add(new VideoTrack(Global.Vegas.Project, newIndex, name));

            // The new track is read back by index, then given the reference's custom data and
            // composite mode before its motion is copied.
            VideoTrack newTrack = Global.Vegas.Project.Tracks[newIndex] as VideoTrack;
            Global.CopyInfoFromTrack(newTrack, referenceTrack, valid);
            newTrack.CompositeMode = referenceTrack.CompositeMode;

            // 3D-only motion fields are copied only when the reference composites in 3D; otherwise
            // the copy keeps its own values for depth, Z position and X/Y rotation and
            // orientation.
            bool threeDimension = referenceTrack.CompositeMode == CompositeMode.ThreeD;
            // A fresh track already has one motion keyframe, so keyframe 0 is overwritten in place
            // rather than inserted.
            Global.CopyTrackMotionKeyframe(newTrack.TrackMotion.MotionKeyframes[0], referenceTrack.TrackMotion.MotionKeyframes[0],
                threeDimension, isFXTrack);

            // Each further reference keyframe is inserted at the same position and then filled.
            // The copy is read back at index i, which lines up because the reference keyframes are
            // walked in order.
            for (int i = 1; i < referenceTrack.TrackMotion.MotionKeyframes.Count; i++)
            {
                newTrack.TrackMotion.InsertMotionKeyframe(referenceTrack.TrackMotion.MotionKeyframes[i].Position);
                Global.CopyTrackMotionKeyframe(newTrack.TrackMotion.MotionKeyframes[i], referenceTrack.TrackMotion.MotionKeyframes[i],
                    threeDimension, isFXTrack);
            }
            if (Debug)
                System.Windows.Forms.MessageBox.Show("Returning from CopyVideoTrack");
            return newTrack;
        }

        public static void CopyEffectsFromTrackInfo(VideoEvent videoEvent)
        {
            // Effects come from the event's own track, so an event gains whatever
            // SaveEffectDataToTrack recorded there; a track without the list leaves the event
            // untouched.
            Track track = videoEvent.Track;

            if (track.CustomData.GetObject(Global.effectsGuid) == null)
            {
                return;
            }

            List<String> effects = track.CustomData.GetObject(Global.effectsGuid) as List<string>;
            List<String> presets = track.CustomData.GetObject(Global.presetsGuid) as List<string>;

            // The preset list is indexed with the effect index, so both lists must have the same
            // length; effects are added to the event in stored order.
            for (int i = 0; i < effects.Count; i++)
            {
                String effectUID = effects[i];
                String effectPreset = presets[i];

                // The plug-in is looked up among video effects by unique ID, and the stored preset
                // name is applied once the effect is on the event.
                PlugInNode node = Vegas.VideoFX.FindChildByUniqueID(effectUID);
                Effect newFX = videoEvent.Effects.AddEffect(node);
                newFX.Preset = effectPreset;
            }
        }

        public static void CopyTrackMotionKeyframe(TrackMotionKeyframe newKeyframe, TrackMotionKeyframe referenceKeyframe, bool threeDimensions, bool isFXTrack)
        {
            newKeyframe.PositionX = referenceKeyframe.PositionX;
            newKeyframe.PositionY = referenceKeyframe.PositionY;
            newKeyframe.RotationZ = referenceKeyframe.RotationZ;
            newKeyframe.RotationOffsetX = referenceKeyframe.RotationOffsetX;
            newKeyframe.RotationOffsetY = referenceKeyframe.RotationOffsetY;
            newKeyframe.OrientationZ = referenceKeyframe.OrientationZ;
            // FX copies are made 4 units smaller in width and height than the reference after
            // rounding through Convert.ToInt32; e.g. a width of 1920.0 becomes 1916. Ordinary
            // copies keep the reference size unchanged.
            newKeyframe.Width = (isFXTrack ? Convert.ToInt32(referenceKeyframe.Width) - 4 : referenceKeyframe.Width);
            newKeyframe.Height = (isFXTrack ? Convert.ToInt32(referenceKeyframe.Height) - 4 : referenceKeyframe.Height);
            newKeyframe.Type = referenceKeyframe.Type;
            newKeyframe.Smoothness = referenceKeyframe.Smoothness;

            if (threeDimensions)
            {
                newKeyframe.PositionZ = referenceKeyframe.PositionZ;
                newKeyframe.RotationX = referenceKeyframe.RotationX;
                newKeyframe.RotationY = referenceKeyframe.RotationY;
                newKeyframe.OrientationY = referenceKeyframe.OrientationY;
                newKeyframe.OrientationX = referenceKeyframe.OrientationX;
                newKeyframe.RotationOffsetZ = referenceKeyframe.RotationOffsetZ;
                newKeyframe.Depth = referenceKeyframe.Depth;
            }
        }

        public static List<VideoTrack> GetSelectedVideoTracks()
        {
            Project project = Global.Vegas.Project;
            List<VideoTrack> videoTrackList = new List<VideoTrack>();

            // An empty project yields an empty list; otherwise selected video tracks are listed in
            // project order, and selected audio tracks are skipped.
            if (project.Tracks.Count == 0)
                return videoTrackList;
            foreach (Track track in project.Tracks)
            {
                if (track.Selected && track.IsVideo())
                {
                    videoTrackList.Add(track as VideoTrack);
                }
            }

            return videoTrackList;
        }

        public static List<VideoTrack> GetVideoTracksInTrackGroup(TrackGroup trackGroup)
        {
            List<VideoTrack> videoTrackList = new List<VideoTrack>();

            // Audio tracks in the group are skipped; video tracks keep the group's enumeration
            // order.
            foreach (Track track in trackGroup)
            {
                if (!track.IsVideo())
                    continue;
                videoTrackList.Add(track as VideoTrack);
            }

            return videoTrackList;
        }

        public static List<VideoTrack> GetVideoTracksInCompositing(VideoTrack videoTrack)
        {
            List<VideoTrack> videoTrackList = new List<VideoTrack>();

            // A track that is not a compositing child is returned alone, even when it is a parent
            // with children of its own.
            if (!videoTrack.IsCompositingChild)
            {
                videoTrackList.Add(videoTrack);
            }
            else
            {
                // For a child, the family spans from its parent's index to the parent's last child
                // inclusive, keeping only video tracks; e.g. a parent at 2 with children at 3 and
                // 4 gives tracks 2, 3 and 4.
                VideoTrack parentTrack = GetCompositingParent(videoTrack);
                int firstCompTrackIndex = parentTrack.Index;
                int lastCompTrackIndex = GetIndexOfLastCompositingChild(parentTrack);

                for (int i = firstCompTrackIndex; i <= lastCompTrackIndex; i++)
                {
                    if (Vegas.Project.Tracks[i].IsVideo())
                    {
                        videoTrackList.Add(Vegas.Project.Tracks[i] as VideoTrack);
                    }
                }
            }

            return videoTrackList;
        }

        public static VideoTrack GetCompositingParent(VideoTrack videoTrack)
        {
            // Walks upward, skipping non-video tracks, until it meets a video track whose nesting
            // level is at most one below the starting level. E.g. a child at index 5 with level 2,
            // below video tracks 4 (level 2) and 3 (level 1), returns track 3.
            int index = videoTrack.Index;
            int searchedLevel = videoTrack.CompositeNestingLevel - 1;

            // The walk starts at the track itself, whose level always exceeds the searched level,
            // so at least one step upward is taken. The method expects a compositing child, so
            // that a qualifying track lies above it.
            VideoTrack trackToTest = Vegas.Project.Tracks[index] as VideoTrack;

            while (trackToTest.CompositeNestingLevel > searchedLevel)
            {
                index--;
                while (!Vegas.Project.Tracks[index].IsVideo())
                {
                    index--;
                }
                trackToTest = Vegas.Project.Tracks[index] as VideoTrack;
            }

            return trackToTest;
        }

        public static int GetIndexOfLastCompositingChild(VideoTrack parentVideoTrack)
        {
            // A track that is not a compositing parent ends its own family, so its own index is
            // returned.
            int index = parentVideoTrack.Index;

            if (!parentVideoTrack.IsCompositingParent)
                return index;

            // Children sit deeper than the parent, so the scan moves down over video tracks while
            // their level is greater. The first video track at the parent's level or shallower
            // ends the family. E.g. a parent at 2 (level 0) with children at 3 and 4 (level 1) and
            // the next video track at 5 (level 0) gives 4.
            int searchedLevel = parentVideoTrack.CompositeNestingLevel;

            index++;
            // The track right below the parent is read as a video track without a check, so a
            // compositing parent is expected to be followed by its first video child.
            VideoTrack trackToTest = Vegas.Project.Tracks[index] as VideoTrack;
            while (trackToTest.CompositeNestingLevel > searchedLevel)
            {
                // A family that ends the project, or is followed only by non-video tracks, ends
                // at the last track.
                do
                {
                    if (index == Vegas.Project.Tracks.Count - 1)
                        return index;
                    index++;
                }
                while (!Vegas.Project.Tracks[index].IsVideo());
                trackToTest = Vegas.Project.Tracks[index] as VideoTrack;
            }

            // Subtracting one from the index of the ending track counts any audio tracks between
            // the last child and that track as part of the family.
            return trackToTest.Index - 1;
        }

        #region // VIDEO EVENT FUNCTIONS -----------------

        public static List<VideoEvent> GetSelectedVideoEvents()
        {
            Project project = Global.Vegas.Project;
            List<VideoEvent> videoEventList = new List<VideoEvent>();

            // Both overloads scan every video track in project order and return selected events in
            // track order, then event order.
            if (project.Tracks.Count == 0)
                return videoEventList;
            foreach (Track track in project.Tracks)
            {
                if (!track.IsVideo() || track.Events.Count == 0)
                    continue;
                // The loop variable is typed VideoEvent, so each event of a video track is cast as
                // it is read.
                foreach (VideoEvent videoEvent in track.Events)
                {
                    if (videoEvent.Selected)
                        videoEventList.Add(videoEvent);
                }
            }

            return videoEventList;
        }

        public static List<VideoEvent> GetSelectedVideoEvents(TrackGroup trackGroup)
        {
            Project project = Global.Vegas.Project;
            List<VideoEvent> videoEventList = new List<VideoEvent>();

            if (project.Tracks.Count == 0)
                return videoEventList;
            foreach (Track track in project.Tracks)
            {
                if (!track.IsVideo() || track.Events.Count == 0)
                    continue;
                foreach (VideoEvent videoEvent in track.Events)
                {
                    // The group test runs for each event, so a selected event outside the group is
                    // skipped.
                    if (videoEvent.Selected && trackGroup.Contains(videoEvent.Track))
                        videoEventList.Add(videoEvent);
                }
            }

            return videoEventList;
        }

        public static List<Media> GetMediaList(List<VideoEvent> videoEvents)
        {
            List<Media> mediaList = new List<Media>();

            foreach (VideoEvent videoEvent in videoEvents)
            {
                // Media comes from each event's active take. The Contains check keeps only the
                // first occurrence, so each media appears once, in the order it is first met.
                Media media = videoEvent.ActiveTake.Media;

                if (!mediaList.Contains(media))
                    mediaList.Add(media);
            }

            return mediaList;
        }

        public static List<VideoList> GetTracksWithVideos()
        {
            // One VideoList is built per video track and kept only when at least one of that
            // track's events is selected, so tracks with nothing selected add no empty entry.
            List<VideoList> videoListList = new List<VideoList>();
            VideoList videoList;

            Vegas vegas = Global.Vegas;
            Project project = vegas.Project;

            if (project.Tracks.Count == 0)
                return videoListList;

            bool trackHasVideo;
            foreach (Track track in project.Tracks)
            {
                if (!track.IsVideo())
                    continue;
                videoList = new VideoList();
                trackHasVideo = false;
                foreach (VideoEvent videoEvent in track.Events)
                {
                    if (videoEvent.Selected)
                    {
                        videoList.Add(videoEvent);
                        trackHasVideo = true;
                    }
                }
                if (trackHasVideo)
                {
                    videoListList.Add(videoList);
                }
            }

            return videoListList;
        }

        public static List<VideoTrack> GetListOfTracksWithSelectedVideos()
        {
            List<VideoTrack> videoTrackList = new List<VideoTrack>();

            Vegas vegas = Global.Vegas;
            Project project = vegas.Project;

            if (project.Tracks.Count == 0)
                return videoTrackList;

            bool trackIsSelected;
            foreach (Track track in project.Tracks)
            {
                if (!track.IsVideo())
                    continue;
                trackIsSelected = false;
                // Any selected event sets the flag, and the track is then added once, however many
                // of its events are selected.
                foreach (VideoEvent videoEvent in track.Events)
                {
                    if (videoEvent.Selected)
                    {
                        trackIsSelected = true;
                    }
                }
                if (trackIsSelected)
                {
                    videoTrackList.Add(track as VideoTrack);
                }
            }

            return videoTrackList;
        }

        public static int GetMarkerBeforeCursorPosition()
        {
            Vegas vegas = Global.Vegas;
            // Reads the active project rather than Global.Vegas.Project, and adds a marker at one
            // second when the project has none, so calling this can change the project.
            Project project = Project.ActiveProject;
            Timecode currentPosition = vegas.Transport.CursorPosition;

            if (project.Markers.Count == 0)
                project.Markers.Add(new Marker(Timecode.FromMilliseconds(1000)));

            // position ends as the number of markers strictly before the cursor minus one, and
            // lastIndex as the marker count minus one. The index is returned only while some
            // marker lies at or after the cursor; e.g. markers at 1s and 5s give 0 for a cursor at
            // 3s, -1 for a cursor at 6s, and -1 for a cursor at 0.5s.
            int position = -1;

            int lastIndex = -1;
            foreach (Marker marker in project.Markers)
            {
                if (marker.Position < currentPosition)
                {
                    position++;
                }
                lastIndex++;
            }

            if (position < lastIndex)
                return position;
            else return -1;
        }

        public static int GetRegionBeforeCursorPosition()
        {
            Vegas vegas = Global.Vegas;
            Project project = Project.ActiveProject;
            Timecode currentPosition = vegas.Transport.CursorPosition;

            int index = -1;

            // Counting regions that start strictly before the cursor gives the index of the last
            // such region when regions are listed by position. That region is returned only if its
            // end is not before the cursor; e.g. regions 0–2s and 4–6s give 0 at 1s, -1 at 3s and
            // 1 at 5s.
            if (project.Regions.Count == 0)
                return index;

            foreach (ScriptPortal.Vegas.Region region in project.Regions)
            {
                if (region.Position.CompareTo(currentPosition) < 0)
                {
                    index++;
                }
            }

            if (index < 0 || project.Regions[index].End.CompareTo(currentPosition) < 0)
                return -1;
            else return index;
        }

        public static int GetIndexOfEventAtTimecode(Track track, Timecode timecode)
        {
            // Uses the same counting as the region search: the last event starting strictly before
            // the timecode is kept only if it has not ended. E.g. with events 0–2s and 2–4s, 2s
            // gives 0, because the second event's start is not counted and the first one's end is
            // not before 2s.
            int index = -1;

            if (track.Events.Count == 0)
                return index;

            foreach (TrackEvent videoEvent in track.Events)
            {
                if (videoEvent.Start < timecode)
                {
                    index++;
                }
            }

            if (index < 0 || track.Events[index].End < timecode)
                return -1;
            else return index;
        }

        public static int GetIndexOfFirstEventInTimeFrame(Track track, Timecode startTime, Timecode endTime)
        {
            int index = -1;

            if (track.Events.Count == 0)
                return index;

            foreach (TrackEvent trackEvent in track.Events)
            {
                // Overlap uses strict comparisons, so an event that ends exactly at startTime or
                // begins exactly at endTime does not count. The first match in list order is
                // returned by its own Index, and -1 means nothing overlaps.
                if (trackEvent.End > startTime && trackEvent.Start < endTime)
                {
                    return trackEvent.Index;
                }
            }

            return index;
        }

        public static int GetIndexOfLastEventInTimeFrame(Track track, Timecode startTime, Timecode endTime)
        {
            int index = -1;

            if (track.Events.Count == 0)
                return index;

            // Scanning from the end applies the same strict test to find the last overlapping
            // event; for events 0–2s, 2–4s and 4–6s with a window of 1s–5s, the first search gives
            // 0 and this one gives 2.
            for (int i = track.Events.Count - 1; i >= 0; i--)
            {
                TrackEvent trackEvent = track.Events[i];

                if (trackEvent.End > startTime && trackEvent.Start < endTime)
                {
                    return trackEvent.Index;
                }
            }

            return index;
        }

        #endregion // --------------------

        public static void SelectVideoTracks(List<VideoTrack> videoTrackList)
        {
            Project project = Global.Vegas.Project;

            if (project.Tracks.Count == 0)
                return;
            foreach (Track track in project.Tracks)
            {
                if (!track.IsVideo())
                    continue;
                // Every video track's selection is overwritten: listed tracks become selected and
                // all others are deselected, while audio tracks keep their current state.
                track.Selected = videoTrackList.Contains<Track>(track);
            }
        }

        public static void SelectVideoEvents(List<VideoEvent> videoEventList)
        {
            Project project = Global.Vegas.Project;

            if (project.Tracks.Count == 0)
                return;
            foreach (Track track in project.Tracks)
            {
                if (!track.IsVideo() || track.Events.Count == 0)
                    continue;
                foreach (VideoEvent videoEvent in track.Events)
                {
                    // Like SelectVideoTracks, this replaces the whole selection on video tracks
                    // rather than adding to it.
                    videoEvent.Selected = videoEventList.Contains(videoEvent);
                }
            }
        }

        public static VideoMotionBounds ResetVideoMotionKeyframe()
        {
            // The corners run top-left, top-right, bottom-right, bottom-left over the full frame
            // taken from ProjectSettings; e.g. 1920x1080 gives (0,0), (1920,0), (1920,1080),
            // (0,1080).
            VideoMotionVertex topLeft = new VideoMotionVertex(0, 0);
            VideoMotionVertex topRight = new VideoMotionVertex(Global.ProjectSettings[0], 0);
            VideoMotionVertex botRight = new VideoMotionVertex(Global.ProjectSettings[0], Global.ProjectSettings[1]);
            VideoMotionVertex botLeft = new VideoMotionVertex(0, Global.ProjectSettings[1]);

            VideoMotionBounds bounds = new VideoMotionBounds(topLeft, topRight, botRight, botLeft);

            return bounds;
        }

        #region =========== VIDEO MOTION CONVERSION FUNCTIONS ===========

        public static void RefreshProjectSettings()
        {
            // Writes into the existing array, so ProjectSettings must already hold an array of at
            // least two elements; index 0 is width and index 1 is height.
            ProjectSettings[0] = Vegas.Project.Video.Width;
            ProjectSettings[1] = Vegas.Project.Video.Height;
        }

        public static float GetWidthOfVideoMotion(VideoMotionBounds bounds)
        {
            // Width is the length of the top edge, not a plain X difference, so rotating the
            // bounds does not change it; e.g. corners (0,0) and (3,4) give 5.
            Vector2 topLeft = new Vector2(bounds.TopLeft.X, bounds.TopLeft.Y);
            Vector2 topRight = new Vector2(bounds.TopRight.X, bounds.TopRight.Y);

            Vector2 distance = topRight - topLeft;
            float width = distance.Length();

            return width;
        }

        public static float GetHeightOfVideoMotion(VideoMotionBounds bounds)
        {
            // Height is likewise the length of the left edge, from top-left to bottom-left.
            Vector2 topLeft = new Vector2(bounds.TopLeft.X, bounds.TopLeft.Y);
            Vector2 botLeft = new Vector2(bounds.BottomLeft.X, bounds.BottomLeft.Y);

            Vector2 distance = botLeft - topLeft;
            float height = distance.Length();

            return height;
        }

        public static double[] GetCenterPointOfVideoMotion(VideoMotionBounds bounds)
        {
            Vector2 topLeft = new Vector2(bounds.TopLeft.X, bounds.TopLeft.Y);
            Vector2 topRight = new Vector2(bounds.TopRight.X, bounds.TopRight.Y);
            Vector2 botLeft = new Vector2(bounds.BottomLeft.X, bounds.BottomLeft.Y);
            Vector2 botRight = new Vector2(bounds.BottomRight.X, bounds.BottomRight.Y);

            // Averaging the four corners gives the center; for the full 1920x1080 frame this is
            // (960, 540). The float components are widened to double on return.
            Vector2 centerPoint = (topLeft + topRight + botLeft + botRight) / 4;

            double[] point = new double[2];

            point[0] = centerPoint.X;
            point[1] = centerPoint.Y;

            return point;
        }

        public static double[] ConvertVideoToTrackMotion(double[] videoPoint)
        {
            double[] trackPoint = new double[2];

            // Frame coordinates start at the top-left with Y growing downward, while track motion
            // starts at the frame center with Y growing upward. With 1920x1080, (0, 0) becomes
            // (-960, 540). The halves use integer division, so an odd width of 1921 is halved to
            // 960.
            trackPoint[0] = videoPoint[0] - ProjectSettings[0] / 2;
            trackPoint[1] = ProjectSettings[1] / 2 - videoPoint[1];

            return trackPoint;
        }

        /// <summary>
        /// Inverse of ConvertVideoToTrackMotion. With 1920x1080, (0, 0) maps back to (960, 540).
        /// </summary>
        public static double[] ConvertTrackToVideoMotion(double[] trackPoint)
        {
            double[] videoPoint = new double[2];

            // Uses the same integer halves as ConvertVideoToTrackMotion, so a round trip returns
            // the starting point exactly.
            videoPoint[0] = trackPoint[0] + ProjectSettings[0] / 2;
            videoPoint[1] = ProjectSettings[1] / 2 - trackPoint[1];

            return videoPoint;
        }

        public static double[] GetAverageCenterPoint(List<double[]> listOfPoints)
        {
            // Points are summed as floats and divided by their count; e.g. (0,0) and (10,20)
            // average to (5,10).
            Vector2 totalPoint = new Vector2(0, 0);
            int total = 0;

            foreach (var point in listOfPoints)
            {
                totalPoint += new Vector2(Convert.ToSingle(point[0]), Convert.ToSingle(point[1]));
                total++;
            }

            totalPoint /= total;
            double[] result = new double[2];
            result[0] = totalPoint.X;
            result[1] = totalPoint.Y;

            return result;
        }

        public static VideoMotionVertex GetScaleVertex(double target_factor, double base_factor)
        {
            // Starts from (1, 1) and shrinks only one axis, by the ratio of the smaller factor to
            // the larger. E.g. target 2 over base 1 gives (1, 0.5), target 0.5 over base 1 gives
            // (0.5, 1), and equal factors take the else branch and stay at (1, 1).
            VideoMotionVertex result = new VideoMotionVertex(1, 1);
            if (target_factor > base_factor)
            {
                result.Y = Convert.ToSingle(base_factor) / Convert.ToSingle(target_factor);
            }
            else
            {
                result.X = Convert.ToSingle(target_factor) / Convert.ToSingle(base_factor);
            }

            return result;
        }

        public static VideoMotionVertex GetScaleVertexFromEvent(VideoEvent videoEvent, int[] projectSettings)
        {
            // Scale is read from the event's first video motion keyframe only: the top edge's X
            // span over project width and the right edge's Y span over project height. E.g. a
            // keyframe spanning 0–960 by 0–540 in a 1920x1080 project gives (0.5, 0.5).
            VideoMotionKeyframe keyframe = videoEvent.VideoMotion.Keyframes[0];
            float factorX = (keyframe.TopRight.X - keyframe.TopLeft.X) / projectSettings[0];
            float factorY = (keyframe.BottomRight.Y - keyframe.TopRight.Y) / projectSettings[1];

            VideoMotionVertex result = new VideoMotionVertex(factorX, factorY);
            return result;
        }

        #endregion // =========== ---------------------- ===========

        public static Media GetColorMedia(String color)
        {
            // Returns the first pool item whose color tag equals the given string, or null when no
            // item carries that tag.
            foreach (Media mediaItem in Vegas.Project.MediaPool)
            {
                if (Convert.ToString(mediaItem.CustomData.GetObject(Global.colorGuid)) == color)
                {
                    return mediaItem;
                }
            }
            return null;
        }

        public static Media GenerateColor(int[] divider, Pattern pattern)
        {
            // The solid-color generator is looked up by its display name, and the name from
            // TrackCreator.GetColorName selects the preset. The same string becomes the media's
            // color tag, so GetColorMedia can find the media later.
            PlugInNode generatorPlugIn = Vegas.Generators.FindChildByName("VEGAS Solid Color");
            string color = Convert.ToString(TrackCreator.GetColorName(pattern));
            Media colorMedia = Media.CreateInstance(Project.ActiveProject, generatorPlugIn);
            colorMedia.Generator.Preset = color;
            // The tape name is built from the first two divider entries and the pattern; e.g. a
            // divider of {3, 2} gives a name starting "3 by 2 Color ".
            colorMedia.TapeName = divider[0].ToString() + " by " + divider[1].ToString() + " Color " + pattern.ToString();
            // Generated color media is one second long.
            colorMedia.Length = Timecode.FromMilliseconds(1000);
            colorMedia.CustomData.SetObject(Global.colorGuid, color);

            return colorMedia;
        }

        public static Media GenerateColor(String color)
        {
            // Built the same way as the pattern overload, except that the caller names the preset
            // directly and the tape name is fixed.
            PlugInNode generatorPlugIn = Vegas.Generators.FindChildByName("VEGAS Solid Color");
            Media colorMedia = Media.CreateInstance(Project.ActiveProject, generatorPlugIn);
            colorMedia.Generator.Preset = color;
            colorMedia.TapeName = "Color for Flashbang Effect";
            colorMedia.Length = Timecode.FromMilliseconds(1000);
            colorMedia.CustomData.SetObject(Global.colorGuid, color);

            return colorMedia;
        }

        public static List<string> SetTrackMotionTo3D(VideoTrack videoTrack, List<string> tracksWithCompositingChanges, bool compositingMode)
        {
            // Returns the list unchanged when the given track already composites in 3D; otherwise
            // the same list instance is extended and returned.
            if (videoTrack.CompositeMode == CompositeMode.ThreeD)
            {
                return tracksWithCompositingChanges;
            }

            bool isTrackGroup = false;
            string trackGroupName = "";
            List<VideoTrack> relevantTracks = new List<VideoTrack>();
            // In group mode, a track that belongs to a track group makes the group's video tracks
            // the candidates, and the group is renamed with a " - 3D" suffix. A track outside any
            // group falls back to compositing mode.
            if (!compositingMode)
            {
                TrackGroup trackGroup = Vegas.Project.GetTrackGroupOfTrack(videoTrack.Index);
                if (trackGroup != null)
                {
                    isTrackGroup = true;
                    trackGroupName = trackGroup.Name;
                    relevantTracks = GetVideoTracksInTrackGroup(trackGroup);
                    trackGroup.Name = trackGroupName + " - 3D";
                }
                else
                    compositingMode = true;
            }

            if (compositingMode)
            {
                // Compositing mode takes the track's whole compositing family from
                // GetVideoTracksInCompositing.
                relevantTracks = GetVideoTracksInCompositing(videoTrack);
            }

            foreach (VideoTrack track in relevantTracks)
            {
                // In compositing mode every candidate switches. In group mode only tracks carrying
                // the 3D flag switch, so tracks marked by SaveInfoToTrack or SaveInfoToBussTrack
                // change while others in the group stay as they are.
                if (compositingMode || Convert.ToBoolean(track.CustomData.GetObject(Global.threeDimTrackGuid)))
                {
                    track.SetCompositeMode(CompositeMode.ThreeD, false);
                    // Compositing parents also have their parent composite mode switched to 3D.
                    if (track.IsCompositingParent)
                    {
                        track.SetParentCompositeMode(CompositeMode.ThreeD, false);
                    }

                    // Reports differ by mode. Compositing mode lists each changed track by name;
                    // group mode adds a single "TrackGroup 'name'" entry, using the group's name
                    // from before the rename.
                    if (!isTrackGroup)
                        tracksWithCompositingChanges.Add(track.Name);
                }
            }

            if (isTrackGroup)
                tracksWithCompositingChanges.Add("TrackGroup '" + trackGroupName + "'");

            return tracksWithCompositingChanges;
        }

        public static List<string> SetTrackMotionTo2D(VideoTrack videoTrack, List<string> tracksWithCompositingChanges, bool compositingMode)
        {
            // Mirrors SetTrackMotionTo3D: the list comes back unchanged unless the given track is
            // in 3D, and the same choice between group mode and compositing mode applies.
            if (videoTrack.CompositeMode != CompositeMode.ThreeD)
            {
                return tracksWithCompositingChanges;
            }

            bool isTrackGroup = false;
            List<VideoTrack> relevantTracks = new List<VideoTrack>();
            string trackGroupName = "";
            if (!compositingMode)
            {
                TrackGroup trackGroup = Vegas.Project.GetTrackGroupOfTrack(videoTrack.Index);
                if (trackGroup != null)
                {
                    isTrackGroup = true;
                    relevantTracks = GetVideoTracksInTrackGroup(trackGroup);
                    trackGroupName = trackGroup.Name;
                    // Removes the last five characters, the length of " - 3D"; e.g. "Grid - 3D"
                    // becomes "Grid". The report still uses the name read before this change.
                    if (trackGroupName.Contains(" - 3D"))
                    {
                        trackGroup.Name = trackGroupName.Substring(0, trackGroupName.Length - 5);
                    }
                }
                else
                    compositingMode = true;
            }

            if (compositingMode)
            {
                relevantTracks = GetVideoTracksInCompositing(videoTrack);
            }

            for (int i = 0; i < relevantTracks.Count; i++)
            {
                VideoTrack track = relevantTracks[i];
                // The same flag rule as the 3D method decides which tracks change, and those
                // tracks, along with any parent modes, go to multi-layer 2D.
                if (compositingMode || Convert.ToBoolean(track.CustomData.GetObject(Global.threeDimTrackGuid)))
                {
                    // Multi-layer, 2-Dimensional
                    track.CompositeMode = CompositeMode.MultiLayer2D;
                    if (track.IsCompositingParent)
                    {
                        track.ParentCompositeMode = CompositeMode.MultiLayer2D;
                    }

                    if (!isTrackGroup)
                        tracksWithCompositingChanges.Add(track.Name);
                }
            }

            // The group entry here is written as "TrackGroup: name", unlike the quoted form the 3D
            // method reports.
            if (isTrackGroup)
                tracksWithCompositingChanges.Add("TrackGroup: " + trackGroupName);

            return tracksWithCompositingChanges;
        }

        #region ========== COPY FROM AND TO OFX EFFECTS

        public static void CopyOFXParameterValues(Effect effect, Effect targetEffect, bool copyKeyframes)
        {
            // Parameters are matched purely by position, so the target must be the same kind of
            // OFX effect with the same parameter order. A type mismatch at any index makes the
            // cast to the target type throw.
            for (int i = 0; i < effect.OFXEffect.Parameters.Count; i++)
            {
                if (effect.OFXEffect.Parameters[i] is OFXDoubleParameter)
                {
                    OFXDoubleParameter param1 = (OFXDoubleParameter)effect.OFXEffect.Parameters[i];
                    OFXDoubleParameter param2 = (OFXDoubleParameter)targetEffect.OFXEffect.Parameters[i];

                    param2.Value = param1.Value;

                    // Only double parameters copy keyframes, and only when copyKeyframes is set;
                    // every other type copies its current Value alone.
                    if (param1.IsAnimated && copyKeyframes)
                    {
                        param2.IsAnimated = true;
                        for (int j = 0; j < param1.Keyframes.Count; j++)
                        {
                            OFXDoubleKeyframe keyframe = param1.Keyframes[j];
                            // SetValueAtTime creates the keyframe, and the interpolation is then
                            // set at index j. The two line up when the target starts without
                            // keyframes and the source keyframes are walked in time order.
                            param2.SetValueAtTime(keyframe.Time, keyframe.Value);
                            param2.Keyframes[j].Interpolation = keyframe.Interpolation;
                        }
                    }
                }
                if (effect.OFXEffect.Parameters[i] is OFXDouble2DParameter)
                {
                    OFXDouble2DParameter param1 = (OFXDouble2DParameter)effect.OFXEffect.Parameters[i];
                    OFXDouble2DParameter param2 = (OFXDouble2DParameter)targetEffect.OFXEffect.Parameters[i];

                    param2.Value = param1.Value;
                }
                if (effect.OFXEffect.Parameters[i] is OFXDouble3DParameter)
                {
                    OFXDouble3DParameter param1 = (OFXDouble3DParameter)effect.OFXEffect.Parameters[i];
                    OFXDouble3DParameter param2 = (OFXDouble3DParameter)targetEffect.OFXEffect.Parameters[i];

                    param2.Value = param1.Value;
                }
                if (effect.OFXEffect.Parameters[i] is OFXIntegerParameter)
                {
                    OFXIntegerParameter param1 = (OFXIntegerParameter)effect.OFXEffect.Parameters[i];
                    OFXIntegerParameter param2 = (OFXIntegerParameter)targetEffect.OFXEffect.Parameters[i];

                    param2.Value = param1.Value;
                }
                if (effect.OFXEffect.Parameters[i] is OFXInteger2DParameter)
                {
                    OFXInteger2DParameter param1 = (OFXInteger2DParameter)effect.OFXEffect.Parameters[i];
                    OFXInteger2DParameter param2 = (OFXInteger2DParameter)targetEffect.OFXEffect.Parameters[i];

                    param2.Value = param1.Value;
                }
                if (effect.OFXEffect.Parameters[i] is OFXInteger3DParameter)
                {
                    OFXInteger3DParameter param1 = (OFXInteger3DParameter)effect.OFXEffect.Parameters[i];
                    OFXInteger3DParameter param2 = (OFXInteger3DParameter)targetEffect.OFXEffect.Parameters[i];

                    param2.Value = param1.Value;
                }
                if (effect.OFXEffect.Parameters[i] is OFXBooleanParameter)
                {
                    OFXBooleanParameter param1 = (OFXBooleanParameter)effect.OFXEffect.Parameters[i];
                    OFXBooleanParameter param2 = (OFXBooleanParameter)targetEffect.OFXEffect.Parameters[i];

                    param2.Value = param1.Value;
                }
                if (effect.OFXEffect.Parameters[i] is OFXChoiceParameter)
                {
                    OFXChoiceParameter param1 = (OFXChoiceParameter)effect.OFXEffect.Parameters[i];
                    OFXChoiceParameter param2 = (OFXChoiceParameter)targetEffect.OFXEffect.Parameters[i];

                    param2.Value = param1.Value;
                }
                if (effect.OFXEffect.Parameters[i] is OFXRGBAParameter)
                {
                    OFXRGBAParameter param1 = (OFXRGBAParameter)effect.OFXEffect.Parameters[i];
                    OFXRGBAParameter param2 = (OFXRGBAParameter)targetEffect.OFXEffect.Parameters[i];

                    param2.Value = param1.Value;
                }
                if (effect.OFXEffect.Parameters[i] is OFXRGBParameter)
                {
                    OFXRGBParameter param1 = (OFXRGBParameter)effect.OFXEffect.Parameters[i];
                    OFXRGBParameter param2 = (OFXRGBParameter)targetEffect.OFXEffect.Parameters[i];

                    param2.Value = param1.Value;
                }
                if (effect.OFXEffect.Parameters[i] is OFXStringParameter)
                {
                    OFXStringParameter param1 = (OFXStringParameter)effect.OFXEffect.Parameters[i];
                    OFXStringParameter param2 = (OFXStringParameter)targetEffect.OFXEffect.Parameters[i];

                    param2.Value = param1.Value;
                }
            }
        }

        public static void AdjustOFXKeyframesAfterVideoEventStartMovedBackwards(VideoEvent videoEvent, Timecode offset)
        {
            // Non-OFX effects and parameters without animation are skipped. Every keyframe of an
            // animated parameter, including the first, is moved by offset, later in time for a
            // positive offset.
            foreach (Effect effect in videoEvent.Effects)
            {

                if (!effect.IsOFX)
                {
                    continue;
                }

                OFXEffect ofxEffect = effect.OFXEffect;

                foreach (OFXParameter param in ofxEffect.Parameters)
                {

                    if (!param.IsAnimated)
                    {
                        continue;
                    }
    
                    if (param is OFXDoubleParameter)
                    {
                        OFXDoubleParameter param2 = (OFXDoubleParameter)param;
                        // Keyframes are shifted from last to first, so each one moves only after
                        // the keyframe beyond it has already moved and none passes another midway;
                        // e.g. keys at 0s and 1s shifted by 2s become 2s and 3s.
                        for (int i = param2.Keyframes.Count - 1; i >= 0; i--)
                        {
                            OFXDoubleKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time += offset;
                        }
                    }
                    // Each later block repeats the same shift for another parameter type, because
                    // every parameter class exposes its own keyframe class.
                    if (param is OFXDouble2DParameter)
                    {
                        OFXDouble2DParameter param2 = (OFXDouble2DParameter)param;
                        for (int i = param2.Keyframes.Count - 1; i >= 0; i--)
                        {
                            OFXDouble2DKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time += offset;
                        }
                    }
                    if (param is OFXDouble3DParameter)
                    {
                        OFXDouble3DParameter param2 = (OFXDouble3DParameter)param;
                        for (int i = param2.Keyframes.Count - 1; i >= 0; i--)
                        {
                            OFXDouble3DKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time += offset;
                        }
                    }
                    if (param is OFXIntegerParameter)
                    {
                        OFXIntegerParameter param2 = (OFXIntegerParameter)param;
                        for (int i = param2.Keyframes.Count - 1; i >= 0; i--)
                        {
                            OFXIntegerKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time += offset;
                        }
                    }
                    if (param is OFXInteger2DParameter)
                    {
                        OFXInteger2DParameter param2 = (OFXInteger2DParameter)param;
                        for (int i = param2.Keyframes.Count - 1; i >= 0; i--)
                        {
                            OFXInteger2DKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time += offset;
                        }
                    }
                    if (param is OFXInteger3DParameter)
                    {
                        OFXInteger3DParameter param2 = (OFXInteger3DParameter)param;
                        for (int i = param2.Keyframes.Count - 1; i >= 0; i--)
                        {
                            OFXInteger3DKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time += offset;
                        }
                    }
                    if (param is OFXBooleanParameter)
                    {
                        OFXBooleanParameter param2 = (OFXBooleanParameter)param;
                        for (int i = param2.Keyframes.Count - 1; i >= 0; i--)
                        {
                            OFXBooleanKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time += offset;
                        }
                    }
                    if (param is OFXChoiceParameter)
                    {
                        OFXChoiceParameter param2 = (OFXChoiceParameter)param;
                        for (int i = param2.Keyframes.Count - 1; i >= 0; i--)
                        {
                            OFXChoiceKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time += offset;
                        }
                    }
                    if (param is OFXRGBAParameter)
                    {
                        OFXRGBAParameter param2 = (OFXRGBAParameter)param;
                        for (int i = param2.Keyframes.Count - 1; i >= 0; i--)
                        {
                            OFXRGBAKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time += offset;
                        }
                    }
                    if (param is OFXRGBParameter)
                    {
                        OFXRGBParameter param2 = (OFXRGBParameter)param;
                        for (int i = param2.Keyframes.Count - 1; i >= 0; i--)
                        {
                            OFXRGBKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time += offset;
                        }
                    }
                    if (param is OFXStringParameter)
                    {
                        OFXStringParameter param2 = (OFXStringParameter)param;
                        for (int i = param2.Keyframes.Count - 1; i >= 0; i--)
                        {
                            OFXStringKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time += offset;
                        }
                    }
                }
            }

        }

        public static void AdjustOFXKeyframesAfterVideoEventStartMovedForwards(VideoEvent videoEvent, Timecode offset)
        {
            // Trims each animated OFX parameter to a start that moved later by offset. Keyframes
            // before the new start are dropped, the first keyframe takes the curve's value at the
            // new start, and the remaining keyframes move earlier by offset.
            foreach (Effect effect in videoEvent.Effects)
            {

                if (!effect.IsOFX)
                {
                    continue;
                }

                OFXEffect ofxEffect = effect.OFXEffect;

                foreach (OFXParameter param in ofxEffect.Parameters)
                {

                    if (!param.IsAnimated)
                    {
                        continue;
                    }

                    if (param is OFXDoubleParameter)
                    {
                        OFXDoubleParameter param2 = (OFXDoubleParameter)param;
                        // Trimming happens only when the first keyframe lies before offset;
                        // otherwise the keyframes are only shifted.
                        if (param2.Keyframes[0].Time < offset)
                        {
                            // Keyframe 0 is kept, and keyframe 1 is removed while keyframe 2 is
                            // still before offset, which leaves keyframe 1 as the last key before
                            // offset. E.g. keys at 0, 1, 2 and 3s with an offset of 2.5s lose the
                            // 1s key, leaving 0, 2 and 3s.
                            while (param2.Keyframes.Count > 2 && param2.Keyframes[2].Time < offset)
                            {
                                // In debug mode, the time of each keyframe about to be removed is
                                // shown in milliseconds.
                                if (Debug) { MessageBox.Show(param2.Keyframes[1].Time.ToMilliseconds().ToString()); }
                                param2.Keyframes.RemoveAt(1);
                            }
                            OFXDoubleKeyframe firstKeyframe = param2.Keyframes[0];
                            
                            // Keyframe 0 keeps its time but takes the curve's value at offset,
                            // read while the keys around offset still exist; in the example this
                            // is the value between the 2s and 3s keys.
                            if (firstKeyframe.Time != offset)
                            {
                                firstKeyframe.Value = param2.GetValueAtTime(offset);
                            }
                            // Only a keyframe 1 that lies before the new start (or on it) is
                            // folded into keyframe 0 and dropped; keyframe 0 then takes its
                            // interpolation because it stands in for keyframe 1's segment.
                            if (param2.Keyframes.Count > 1 && param2.Keyframes[1].Time <= offset)
                            {
                                firstKeyframe.Interpolation = param2.Keyframes[1].Interpolation;
                                param2.Keyframes.RemoveAt(1);
                            }
                        }
                        // Keyframe 0 stays at its time and every later keyframe moves earlier by
                        // offset. Finishing the example, after the 2s key is folded in, the
                        // remaining 0s and 3s keys become 0s and 0.5s.
                        for (int i = 1; i < param2.Keyframes.Count; i++)
                        {
                            OFXDoubleKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time -= offset;
                        }
                    }
                    // Each remaining block repeats the same trim and shift for another parameter
                    // type, each with its own keyframe class.
                    if (param is OFXDouble2DParameter)
                    {
                        OFXDouble2DParameter param2 = (OFXDouble2DParameter)param;
                        if (param2.Keyframes[0].Time < offset)
                        {
                            while (param2.Keyframes.Count > 2 && param2.Keyframes[2].Time < offset)
                            {
                                if (Debug) { MessageBox.Show(param2.Keyframes[1].Time.ToMilliseconds().ToString()); }
                                param2.Keyframes.RemoveAt(1);
                            }
                            OFXDouble2DKeyframe firstKeyframe = param2.Keyframes[0];

                            if (firstKeyframe.Time != offset)
                            {
                                firstKeyframe.Value = param2.GetValueAtTime(offset);
                            }
                            if (param2.Keyframes.Count > 1 && param2.Keyframes[1].Time <= offset)
                            {
                                firstKeyframe.Interpolation = param2.Keyframes[1].Interpolation;
                                param2.Keyframes.RemoveAt(1);
                            }
                        }
                        for (int i = 1; i < param2.Keyframes.Count; i++)
                        {
                            OFXDouble2DKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time -= offset;
                        }
                    }
                    if (param is OFXDouble3DParameter)
                    {
                        OFXDouble3DParameter param2 = (OFXDouble3DParameter)param;
                        if (param2.Keyframes[0].Time < offset)
                        {
                            while (param2.Keyframes.Count > 2 && param2.Keyframes[2].Time < offset)
                            {
                                if (Debug) { MessageBox.Show(param2.Keyframes[1].Time.ToMilliseconds().ToString()); }
                                param2.Keyframes.RemoveAt(1);
                            }
                            OFXDouble3DKeyframe firstKeyframe = param2.Keyframes[0];

                            if (firstKeyframe.Time != offset)
                            {
                                firstKeyframe.Value = param2.GetValueAtTime(offset);
                            }
                            if (param2.Keyframes.Count > 1 && param2.Keyframes[1].Time <= offset)
                            {
                                firstKeyframe.Interpolation = param2.Keyframes[1].Interpolation;
                                param2.Keyframes.RemoveAt(1);
                            }
                        }
                        for (int i = 1; i < param2.Keyframes.Count; i++)
                        {
                            OFXDouble3DKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time -= offset;
                        }
                    }
                    if (param is OFXIntegerParameter)
                    {
                        OFXIntegerParameter param2 = (OFXIntegerParameter)param;
                        if (param2.Keyframes[0].Time < offset)
                        {
                            while (param2.Keyframes.Count > 2 && param2.Keyframes[2].Time < offset)
                            {
                                if (Debug) { MessageBox.Show(param2.Keyframes[1].Time.ToMilliseconds().ToString()); }
                                param2.Keyframes.RemoveAt(1);
                            }
                            OFXIntegerKeyframe firstKeyframe = param2.Keyframes[0];

                            if (firstKeyframe.Time != offset)
                            {
                                firstKeyframe.Value = param2.GetValueAtTime(offset);
                            }
                            if (param2.Keyframes.Count > 1 && param2.Keyframes[1].Time <= offset)
                            {
                                firstKeyframe.Interpolation = param2.Keyframes[1].Interpolation;
                                param2.Keyframes.RemoveAt(1);
                            }
                        }
                        for (int i = 1; i < param2.Keyframes.Count; i++)
                        {
                            OFXIntegerKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time -= offset;
                        }
                    }
                    if (param is OFXInteger2DParameter)
                    {
                        OFXInteger2DParameter param2 = (OFXInteger2DParameter)param;
                        if (param2.Keyframes[0].Time < offset)
                        {
                            while (param2.Keyframes.Count > 2 && param2.Keyframes[2].Time < offset)
                            {
                                if (Debug) { MessageBox.Show(param2.Keyframes[1].Time.ToMilliseconds().ToString()); }
                                param2.Keyframes.RemoveAt(1);
                            }
                            OFXInteger2DKeyframe firstKeyframe = param2.Keyframes[0];

                            if (firstKeyframe.Time != offset)
                            {
                                firstKeyframe.Value = param2.GetValueAtTime(offset);
                            }
                            if (param2.Keyframes.Count > 1 && param2.Keyframes[1].Time <= offset)
                            {
                                firstKeyframe.Interpolation = param2.Keyframes[1].Interpolation;
                                param2.Keyframes.RemoveAt(1);
                            }
                        }
                        for (int i = 1; i < param2.Keyframes.Count; i++)
                        {
                            OFXInteger2DKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time -= offset;
                        }
                    }
                    if (param is OFXInteger3DParameter)
                    {
                        OFXInteger3DParameter param2 = (OFXInteger3DParameter)param;
                        if (param2.Keyframes[0].Time < offset)
                        {
                            while (param2.Keyframes.Count > 2 && param2.Keyframes[2].Time < offset)
                            {
                                if (Debug) { MessageBox.Show(param2.Keyframes[1].Time.ToMilliseconds().ToString()); }
                                param2.Keyframes.RemoveAt(1);
                            }
                            OFXInteger3DKeyframe firstKeyframe = param2.Keyframes[0];

                            if (firstKeyframe.Time != offset)
                            {
                                firstKeyframe.Value = param2.GetValueAtTime(offset);
                            }
                            if (param2.Keyframes.Count > 1 && param2.Keyframes[1].Time <= offset)
                            {
                                firstKeyframe.Interpolation = param2.Keyframes[1].Interpolation;
                                param2.Keyframes.RemoveAt(1);
                            }
                        }
                        for (int i = 1; i < param2.Keyframes.Count; i++)
                        {
                            OFXInteger3DKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time -= offset;
                        }
                    }
                    if (param is OFXBooleanParameter)
                    {
                        OFXBooleanParameter param2 = (OFXBooleanParameter)param;
                        if (param2.Keyframes[0].Time < offset)
                        {
                            while (param2.Keyframes.Count > 2 && param2.Keyframes[2].Time < offset)
                            {
                                if (Debug) { MessageBox.Show(param2.Keyframes[1].Time.ToMilliseconds().ToString()); }
                                param2.Keyframes.RemoveAt(1);
                            }
                            OFXBooleanKeyframe firstKeyframe = param2.Keyframes[0];

                            if (firstKeyframe.Time != offset)
                            {
                                firstKeyframe.Value = param2.GetValueAtTime(offset);
                            }
                            if (param2.Keyframes.Count > 1 && param2.Keyframes[1].Time <= offset)
                            {
                                firstKeyframe.Interpolation = param2.Keyframes[1].Interpolation;
                                param2.Keyframes.RemoveAt(1);
                            }
                        }
                        for (int i = 1; i < param2.Keyframes.Count; i++)
                        {
                            OFXBooleanKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time -= offset;
                        }
                    }
                    if (param is OFXChoiceParameter)
                    {
                        OFXChoiceParameter param2 = (OFXChoiceParameter)param;
                        if (param2.Keyframes[0].Time < offset)
                        {
                            while (param2.Keyframes.Count > 2 && param2.Keyframes[2].Time < offset)
                            {
                                if (Debug) { MessageBox.Show(param2.Keyframes[1].Time.ToMilliseconds().ToString()); }
                                param2.Keyframes.RemoveAt(1);
                            }
                            OFXChoiceKeyframe firstKeyframe = param2.Keyframes[0];

                            if (firstKeyframe.Time != offset)
                            {
                                firstKeyframe.Value = param2.GetValueAtTime(offset);
                            }
                            if (param2.Keyframes.Count > 1 && param2.Keyframes[1].Time <= offset)
                            {
                                firstKeyframe.Interpolation = param2.Keyframes[1].Interpolation;
                                param2.Keyframes.RemoveAt(1);
                            }
                        }
                        for (int i = 1; i < param2.Keyframes.Count; i++)
                        {
                            OFXChoiceKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time -= offset;
                        }
                    }
                    if (param is OFXRGBAParameter)
                    {
                        OFXRGBAParameter param2 = (OFXRGBAParameter)param;
                        if (param2.Keyframes[0].Time < offset)
                        {
                            while (param2.Keyframes.Count > 2 && param2.Keyframes[2].Time < offset)
                            {
                                if (Debug) { MessageBox.Show(param2.Keyframes[1].Time.ToMilliseconds().ToString()); }
                                param2.Keyframes.RemoveAt(1);
                            }
                            OFXRGBAKeyframe firstKeyframe = param2.Keyframes[0];

                            if (firstKeyframe.Time != offset)
                            {
                                firstKeyframe.Value = param2.GetValueAtTime(offset);
                            }
                            if (param2.Keyframes.Count > 1 && param2.Keyframes[1].Time <= offset)
                            {
                                firstKeyframe.Interpolation = param2.Keyframes[1].Interpolation;
                                param2.Keyframes.RemoveAt(1);
                            }
                        }
                        for (int i = 1; i < param2.Keyframes.Count; i++)
                        {
                            OFXRGBAKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time -= offset;
                        }
                    }
                    if (param is OFXRGBParameter)
                    {
                        OFXRGBParameter param2 = (OFXRGBParameter)param;
                        if (param2.Keyframes[0].Time < offset)
                        {
                            while (param2.Keyframes.Count > 2 && param2.Keyframes[2].Time < offset)
                            {
                                if (Debug) { MessageBox.Show(param2.Keyframes[1].Time.ToMilliseconds().ToString()); }
                                param2.Keyframes.RemoveAt(1);
                            }
                            OFXRGBKeyframe firstKeyframe = param2.Keyframes[0];

                            if (firstKeyframe.Time != offset)
                            {
                                firstKeyframe.Value = param2.GetValueAtTime(offset);
                            }
                            if (param2.Keyframes.Count > 1 && param2.Keyframes[1].Time <= offset)
                            {
                                firstKeyframe.Interpolation = param2.Keyframes[1].Interpolation;
                                param2.Keyframes.RemoveAt(1);
                            }
                        }
                        for (int i = 1; i < param2.Keyframes.Count; i++)
                        {
                            OFXRGBKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time -= offset;
                        }
                    }
                    if (param is OFXStringParameter)
                    {
                        OFXStringParameter param2 = (OFXStringParameter)param;
                        if (param2.Keyframes[0].Time < offset)
                        {
                            while (param2.Keyframes.Count > 2 && param2.Keyframes[2].Time < offset)
                            {
                                if (Debug) { MessageBox.Show(param2.Keyframes[1].Time.ToMilliseconds().ToString()); }
                                param2.Keyframes.RemoveAt(1);
                            }
                            OFXStringKeyframe firstKeyframe = param2.Keyframes[0];

                            if (firstKeyframe.Time != offset)
                            {
                                firstKeyframe.Value = param2.GetValueAtTime(offset);
                            }
                            if (param2.Keyframes.Count > 1 && param2.Keyframes[1].Time <= offset)
                            {
                                firstKeyframe.Interpolation = param2.Keyframes[1].Interpolation;
                                param2.Keyframes.RemoveAt(1);
                            }
                        }
                        // As in every block, this shift runs whether or not trimming happened, so
                        // a parameter whose first key was already at or after offset still has its
                        // later keys moved earlier.
                        for (int i = 1; i < param2.Keyframes.Count; i++)
                        {
                            OFXStringKeyframe keyframe = param2.Keyframes[i];
                            keyframe.Time -= offset;
                        }
                    }

                }
            }

        }

        #endregion ========== --------------------------
    }
}
