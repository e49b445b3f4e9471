/*
 * Adds timed animations to video tracks of the open VEGAS project: scale pulses, depth pulses in
 * 3D track motion, and opacity dips written into each track's Fade envelope. Run reads the panel's
 * parameters, resolves the target tracks through GetTargetTracks, and calls CreateGroupAnimation
 * at each emphasis time: the cursor, every marker strictly inside the loop region, or every marker
 * strictly inside a selected video. For FlashBang it first gives each target a nested FX track
 * holding a white colour event (PrepareFXTrack), or stretches an FX event that is already in use
 * (AdjustExistingFXEvent). CreateGroupAnimation delays each track by a GetTimeOffsetGroup value
 * computed from its keyframe 0, then calls an Animate method and CreateTransitionAtTimecode, which
 * moves the cut between neighbouring events to that delayed time. DeleteKeyframes removes the
 * added motion keyframes and envelope points again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ScriptPortal.Vegas;

namespace ZalvaRa
{
    /// <summary>
    /// A panel that shows the FormTrackAnimator table. The animation work is done by static
    /// methods, which need no instance of the panel.
    /// </summary>
    class TrackAnimator : ThemedPanel
    {
        public TrackAnimator()
        {
            InitializeComponent();
        }
        #region GUI

        /// <summary>
        /// Docks the table to fill the panel so that it resizes with it. The panel's own border is
        /// removed, so only the table's layout shows.
        /// </summary>
        private void InitializeComponent()
        {
            TableLayoutPanel TrackAnimatorTable = new FormTrackAnimator();
            TrackAnimatorTable.Location = new Point(0, 0);
            TrackAnimatorTable.Name = "TrackAnimatorTable";
            TrackAnimatorTable.AutoSize = true;
            TrackAnimatorTable.Dock = DockStyle.Fill;
            this.Controls.Add(TrackAnimatorTable);
            this.BorderStyle = BorderStyle.None;
        }

        /// <summary>
        /// Shows a fixed message and nothing else. It does not start an animation.
        /// </summary>
        public void HandleInvoke()
        {
            MessageBox.Show("You have invoked TrackAnimator");
        }

        #endregion

        #region animation

        /// <summary>
        /// Sets where the emphasis times come from. Cursor uses the play cursor once. Loop uses
        /// each marker strictly between the loop region's start and end. Video uses each marker
        /// strictly inside the span of any selected video.
        /// </summary>
        public enum AnimationMode
        {
            Cursor,
            Loop,
            Video            
        }

        /// <summary>
        /// Run casts this from an integer, so the member order is the numbering the panel sends:
        /// Pulse is 0 and Bahnboard is 5. Reordering the members changes which animation runs. Only
        /// Pulse, FlashBang and Pulse3D get as far as CreateGroupAnimation. Run answers the others
        /// with a not-implemented message.
        /// </summary>
        public enum AnimationType
        {
            Pulse,
            FlashBang,
            SpeedRamp,
            ZoomRamp,
            Pulse3D,
            Bahnboard
        }

        /// <summary>
        /// Beat multiplies the offset divisor by four in CreateGroupAnimation and
        /// OffsetFXTrackPosition, and gives a shorter three-point shape in each Animate method.
        /// Punch differs from Smooth in the curve type, or the number of points, placed before the
        /// emphasis.
        /// </summary>
        public enum AnimationStyle
        {
            Smooth,
            Punch,
            Beat
        }

        /// <summary>
        /// Chooses which tracks GetTargetTracks returns. The track groups of the selected videos,
        /// the tracks holding selected videos, or every video track that uses a selected video's
        /// media.
        /// </summary>
        public enum AnimationTarget
        {
            TrackGroup,
            Selected,
            SelectedMedia
        }

        /// <summary>
        /// Chooses which axis of a track's position GetTimeOffsetGroup turns into a delay. Up and
        /// Right use the raw Y and X offsets. Down and Left negate them. Diagonals average the two
        /// axes, FromCenter uses the straight-line distance, and None gives no delay.
        /// </summary>
        public enum Direction
        {
            None,
            Up,
            UpRight,
            Right,
            DownRight,
            Down,
            DownLeft,
            Left,
            UpLeft,
            FromCenter
        }

        /// <summary>
        /// Into variants move the cut between the event at the emphasis and the next event. From
        /// variants move the cut between that event and the previous one. The FX variants also make
        /// both events overlap the cut by a style-dependent amount.
        /// </summary>
        public enum Transition
        {
            None,
            IntoNext,
            IntoNextFX,
            FromLast,
            FromLastFX
        }

        /// <summary>
        /// The reference point that GetTimeOffsetGroup measures from. Screen keeps 0,0. Track
        /// averages the keyframe-0 positions of the selected tracks. Video averages the centres of
        /// the selected events, converted to track-motion coordinates.
        /// </summary>
        public enum Centerpoint
        {
            Screen,
            Video,
            Track
        }

        /// <summary>
        /// Entry point for the panel. runParameters holds, in order, the mode name, the animation
        /// type as an integer, the target name and the compositing flag. animationParameters is
        /// passed unchanged to CreateGroupAnimation, which reads its layout. Any exception ends the
        /// run with a message box, and the UI is refreshed in both cases.
        /// </summary>
        public static void Run(
            object[] animationParameters,
            object[] runParameters)
        {

            try
            {
                Vegas vegas = Global.Vegas;
                // Read once at the start, so Cursor mode's FX span and its animation both use this
                // same position.
                Timecode cursorPosition = vegas.Transport.CursorPosition;
                
                // dynamic values from PanelController
                AnimationMode animationMode = (AnimationMode)Enum.Parse(
                    typeof(AnimationMode), Convert.ToString(runParameters[0]));
                // Cast from a number rather than parsed by name like the neighbouring parameters.
                // AnimationType's member order is the mapping.
                AnimationType animationType = (AnimationType)Convert.ToInt32(runParameters[1]);
                AnimationTarget animationTarget = (AnimationTarget)Enum.Parse(
                    typeof(AnimationTarget), Convert.ToString(runParameters[2]));
                bool compositingMode = Convert.ToBoolean(runParameters[3]);

                // Selected Media Animation
                List<VideoEvent> localSelectedVideoMedia = Global.GetSelectedVideoEvents();

                if (localSelectedVideoMedia == null)
                {
                    MessageBox.Show(
                        "No videos selected. Aborting...");
                }

                // Get a list of Video Tracks with selected media
                List<VideoTrack> validTracks = Global.GetListOfTracksWithSelectedVideos();

                // This warning is given only when the target is TrackGroup.
                if (validTracks == null && animationTarget == AnimationTarget.TrackGroup)
                {
                    MessageBox.Show(
                        "Selected Video is not in a trackgroup");
                }

                // Resolved once for the whole run. The FlashBang branch below removes from this
                // list each track whose FX track already has an event in the span, and moves that
                // track to overloadedTracks.
                List<VideoTrack> affectedTracks = GetTargetTracks(animationTarget, validTracks, localSelectedVideoMedia);

                // Markers animation
                Timecode loopStart = vegas.Transport.LoopRegionStart;
                // The loop region's end, computed as its start plus its length.
                Timecode loopEnd = vegas.Transport.LoopRegionStart + vegas.Transport.LoopRegionLength;
                
                // Only FlashBang works through a separate FX track that holds a white clip, so
                // only FlashBang needs the span and the track setup below.
                bool isClipableAnimation = animationType == AnimationType.FlashBang;
                List<VideoTrack> workTracks = new List<VideoTrack>();
                // Index 3 is the moving speed in CreateGroupAnimation's layout. Here it also sets
                // how far the FX clip reaches on each side of the cursor in Cursor mode.
                double fxAmp = Convert.ToDouble(animationParameters[3]);
                // Counts the targets whose FX track was busy. It is only used to word the dialog.
                int existingFXTrackCount = 0;
                // Set only when the user agrees to reuse busy FX tracks. The animation stage then
                // includes overloadedTracks as well.
                bool existingFXMode = false;
                List<VideoTrack> overloadedTracks = new List<VideoTrack>();

                if (isClipableAnimation)
                {
                    Timecode startTime;
                    Timecode endTime;

                    switch (animationMode)
                    {
                        case AnimationMode.Cursor:
                            // The clip is centred on the cursor with a half-width of new
                            // Timecode(1000 / fxAmp). With fxAmp 4 it starts Timecode(250) before
                            // the cursor and ends Timecode(250) after it. A larger speed gives a
                            // shorter flash.
                            startTime = cursorPosition - new Timecode(1000 / fxAmp);
                            endTime = cursorPosition + new Timecode(1000 / fxAmp);

                            break;
                        case AnimationMode.Loop:
                            startTime = loopStart;
                            endTime = loopEnd;
                            break;
                        case AnimationMode.Video:
                            // In Video mode the FX clip spans the selected videos, from the
                            // earliest start to the latest end.
                            startTime = localSelectedVideoMedia.Select(videoEvent => videoEvent.Start).DefaultIfEmpty(new Timecode(0)).Min();
                            // With no selected videos, both ends fall back to Timecode(0), which
                            // gives an empty span.
                            endTime = localSelectedVideoMedia.Select(videoEvent => videoEvent.End).DefaultIfEmpty(new Timecode(0)).Max();
                            break;
                        default:
                            startTime = new Timecode(0);
                            endTime = new Timecode(0);
                            break;                           
                    }
                    // Walks backwards so that RemoveAt(i) cannot shift tracks not yet visited.
                    // workTracks is therefore filled last-first, and it is reversed below to match
                    // the order of affectedTracks.
                    for (int i = affectedTracks.Count - 1; i >= 0; i--)
                    {
                        VideoTrack selectedVideoTrack = affectedTracks[i];
                        // Returns the project index of the FX track that now holds a new white
                        // event. It returns -1 when the FX track nested under this track already
                        // has an event in the span.
                        int workTrackIndex = PrepareFXTrack(
                            selectedVideoTrack,
                            animationType,
                            startTime,
                            endTime);
                        if (workTrackIndex >= 0)
                        {
                            // The returned index is turned back into a track object straight away,
                            // and the object is what later steps use.
                            workTracks.Add(vegas.Project.Tracks[workTrackIndex] as VideoTrack);
                        }
                        else
                        {
                            // A busy track leaves affectedTracks here. It is animated only if the
                            // user says Yes below.
                            overloadedTracks.Add(affectedTracks[i]);
                            affectedTracks.RemoveAt(i);
                            existingFXTrackCount++;
                        }
                    }
                    // Restores the order of affectedTracks after the backwards walk.
                    workTracks.Reverse();

                    if (existingFXTrackCount > 0)
                    {
                        DialogResult existingFXToUse = MessageBox.Show(
                            "Existing FX tracks for " + existingFXTrackCount.ToString() + 
                                " Videotracks are already in use. " +
                                "FX may be comlimentary or conflicting.\n\n" + 
                                "Use tracks anyway and proceed to add animation?",
                            "Existing FX in use",
                            MessageBoxButtons.YesNo);
                        
                        // On Yes, each busy FX event is stretched to cover the span, and the
                        // overloaded tracks are animated later. On No, they are left out of the
                        // animation entirely.
                        if (existingFXToUse == DialogResult.Yes)
                        {
                            existingFXMode = true;
                            foreach(VideoTrack overloadedTrack in overloadedTracks)
                            {
                                AdjustExistingFXEvent(
                                    overloadedTrack,
                                    startTime,
                                    endTime);
                            }
                        }

                    }
                }
                // Only these three types animate. Every other type reaches the message in the
                // default branch.
                switch(animationType)
                {
                    case AnimationType.Pulse:
                    case AnimationType.FlashBang:
                    case AnimationType.Pulse3D:
                        switch (animationMode)
                        {
                            case AnimationMode.Cursor:
                                CreateGroupAnimation(
                                       affectedTracks,
                                       cursorPosition,
                                       animationType,
                                       compositingMode,
                                       animationParameters);

                                // Shifts each new FX event by the same kind of delay its track
                                // gets in CreateGroupAnimation, so that the white flash lands on
                                // the track's delayed emphasis. Loop and Video modes do not shift
                                // FX events.
                                OffsetFXTrackPosition(
                                    workTracks,
                                    cursorPosition,
                                    animationType,
                                    animationParameters);
                                // Overloaded tracks are animated after the offset step and are not
                                // in workTracks, so their existing FX events keep their place.
                                if (existingFXMode)
                                {
                                    CreateGroupAnimation(
                                        overloadedTracks,
                                        cursorPosition,
                                        animationType,
                                        compositingMode,
                                        animationParameters);
                                }
                                break;
                            case AnimationMode.Loop:
                                if (existingFXMode)
                                {
                                    // In Loop and Video modes the overloaded tracks simply join
                                    // the main list and are animated like the others.
                                    affectedTracks.AddRange(overloadedTracks);
                                }
                                // The break stops the scan at the first marker at or after
                                // loopEnd, so markers later in the collection are not visited.
                                // Both comparisons are strict, so a marker exactly on either loop
                                // edge is skipped.
                                foreach (Marker marker in vegas.Project.Markers)
                                {
                                    if (marker.Position < loopEnd)
                                    {
                                        if (marker.Position > loopStart)
                                        {
                                            CreateGroupAnimation(
                                            affectedTracks,
                                            marker.Position,
                                            animationType,
                                            compositingMode,
                                            animationParameters);
                                        }
                                                                               
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                break;

                            case AnimationMode.Video:
                                if (existingFXMode)
                                {
                                    affectedTracks.AddRange(overloadedTracks);
                                }
                                // Remembers markers that have already been animated, so two
                                // overlapping selected videos do not animate the same marker
                                // twice.
                                List<Marker> alreadyAddedPositions = new List<Marker>();
                                foreach (VideoEvent selectedEvent in localSelectedVideoMedia)
                                {
                                    // CreateMotionKeyframe(s)                            
                                    Timecode startTime = selectedEvent.Start;
                                    Timecode endTime = selectedEvent.End;

                                    // As in Loop mode, the scan breaks at the first marker at or
                                    // after this event's end. A marker exactly on the event's
                                    // start or end is not used.
                                    foreach (Marker marker in vegas.Project.Markers)
                                    {
                                        if (marker.Position < endTime)                                            
                                        {
                                            if (marker.Position > startTime && 
                                                !alreadyAddedPositions.Contains(marker))
                                            {
                                                CreateGroupAnimation(
                                                    affectedTracks,
                                                    marker.Position,
                                                    animationType,
                                                    compositingMode,
                                                    animationParameters);
                                                // Recorded only after the animation call, so a
                                                // marker that throws is not marked as done. The
                                                // exception ends the whole run anyway.
                                                alreadyAddedPositions.Add(marker);
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }   
                                break;
                        }
                        break;
                    default:
                        MessageBox.Show("Animation not implemented yet");
                        break;
                }
            }
            catch (Exception e)
            {
                // Any failure above stops the remaining steps. The user sees the exception
                // message, appended to the fixed text.
                MessageBox.Show(
                    "Catcher caught an Error. \n " +
                    "\nPlease inform me at: support@example.example \n\n" + e.Message);
            }
            // Outside the try block, so the timeline is redrawn after success and after a failure
            // alike.
            Global.Vegas.UpdateUI();
        }

        /// <summary>
        /// The video tracks that the animation target stands for: the valid tracks of each
        /// selected video's track group, the tracks of the selected videos, or every video track
        /// holding an event of a selected video's media.
        /// </summary>
        public static List<VideoTrack> GetTargetTracks(
            AnimationTarget animationTarget,
            List<VideoTrack> validTracks,
            List<VideoEvent> selectedEvents)
        {
            Vegas vegas = Global.Vegas;
            List<VideoTrack> affectedTracks = new List<VideoTrack>();

            switch (animationTarget)
            {
                case AnimationTarget.TrackGroup:
                    // A selected track that was already added while scanning an earlier group is
                    // skipped, so that group is not walked again.
                    foreach (VideoTrack selectedTrack in validTracks)
                    {
                        if (affectedTracks.Contains(selectedTrack))
                        {
                            continue;
                        }
                        TrackGroup trackGroup = vegas.Project.GetTrackGroupOfTrack(selectedTrack.Index);

                        // get a List of all video tracks in the group
                        foreach (Track track in trackGroup)
                        {
                            // Only video tracks whose custom data carries a true value under
                            // validTrackGuid are taken from the group. Other members of the group
                            // are ignored.
                            if (track.IsVideo() && 
                                Convert.ToBoolean(track.CustomData.GetObject(Global.validTrackGuid)))
                            {
                                affectedTracks.Add(track as VideoTrack);
                            }
                        }
                    }
                    
                    break;
                case AnimationTarget.Selected:
                    // The list from Global is copied as it is, so any repeats or ordering in it
                    // carry over to the animation.
                    affectedTracks.AddRange(validTracks);
                    break;
                case AnimationTarget.SelectedMedia:
                    // Every video track holding an event of a selected video's media.
                    List<Media> selectedMedia = Global.GetMediaList(selectedEvents);
                    foreach (Track track in vegas.Project.Tracks)
                    {
                        if (!track.IsVideo()) { continue; }
                        // One event using a selected media is enough. The break moves on to the
                        // next track, so each track is added at most once.
                        foreach (VideoEvent videoEvent in track.Events)
                        {
                            if (selectedMedia.Contains(videoEvent.ActiveTake.Media))
                            {
                                affectedTracks.Add(track as VideoTrack);
                                break;
                            }
                        }
                    }
                    break;
            }
            return affectedTracks;
        }

        /// <summary>
        /// Removes what the animation added on the tracks that Animate Tracks would target: the
        /// track-motion keyframes after the first (keyframe 0 holds the resting size and position
        /// and stays) and the points of the Fade envelope. With inSelection only those whose time
        /// lies inside a selected video's span are removed.
        /// </summary>
        public static void DeleteKeyframes(AnimationTarget animationTarget, bool inSelection)
        {
            try
            {
                // Uses the same lookups as Run, so it removes keyframes from the tracks Run would
                // animate for the same target and selection.
                List<VideoEvent> selectedEvents = Global.GetSelectedVideoEvents();
                List<VideoTrack> targetTracks = GetTargetTracks(
                    animationTarget,
                    Global.GetListOfTracksWithSelectedVideos(),
                    selectedEvents);

                foreach (VideoTrack track in targetTracks)
                {
                    // Stops before index 0, so the resting keyframe that the other methods read is
                    // never removed. Walking downwards keeps the indices of unvisited keyframes
                    // valid while items are removed.
                    for (int i = track.TrackMotion.MotionKeyframes.Count - 1; i > 0; i--)
                    {
                        TrackMotionKeyframe keyframe = track.TrackMotion.MotionKeyframes[i];
                        // Without inSelection, every keyframe after the first is removed, wherever
                        // it lies in time.
                        if (!inSelection || IsInSelectedSpan(keyframe.Position, selectedEvents))
                        {
                            track.TrackMotion.MotionKeyframes.Remove(keyframe);
                        }
                    }
                    Envelope fadeEnvelope = track.Envelopes.FindByType(EnvelopeType.Fade);
                    // A track with no Fade envelope keeps only the keyframe removal above.
                    if (fadeEnvelope == null) { continue; }
                    // Runs down to index 0. Unlike the motion keyframes, every envelope point that
                    // matches may be removed.
                    for (int i = fadeEnvelope.Points.Count - 1; i >= 0; i--)
                    {
                        EnvelopePoint point = fadeEnvelope.Points[i];
                        if (!inSelection || IsInSelectedSpan(point.X, selectedEvents))
                        {
                            fadeEnvelope.Points.Remove(point);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(
                    "Catcher caught an Error. \n " +
                    "\nPlease inform me at: support@example.example \n\n" + e.Message);
            }
            Global.Vegas.UpdateUI();
        }

        /// <summary>
        /// Inclusive at both ends, so a keyframe exactly on an event's start or end counts as
        /// inside. An empty list gives false, so with inSelection and nothing selected, nothing is
        /// removed.
        /// </summary>
        private static bool IsInSelectedSpan(Timecode time, List<VideoEvent> selectedEvents)
        {
            return selectedEvents.Exists(videoEvent => time >= videoEvent.Start && time <= videoEvent.End);
        }

        /// <summary>
        /// Animates every listed track around one emphasis time. parsedValues holds the direction,
        /// amplitude, index 2, index 3, style, transition and centre point, in that order. Index 2
        /// (quadrupled for Beat) divides the delay between tracks. Index 3 is what each Animate
        /// method receives as its animationSpeed. Each track fires at the emphasis plus its own
        /// delay.
        /// </summary>
        public static void CreateGroupAnimation(
            List<VideoTrack> videoTrackList,
            Timecode emphasis,
            AnimationType animationType,
            bool compositingMode,
            object[] parsedValues)
        {
            if (Global.Debug)
            {
                MessageBox.Show("Entered CreateTransitionAtTimecode");
            }

            // parsedValues 0: Direction as string
            Direction direction = (Direction)Enum.Parse(
                typeof(Direction), Convert.ToString(parsedValues[0]));
            
            // parsedValues 1-3: Preset dependend doubles
            double amplitude = Convert.ToDouble(parsedValues[1]);
            double animationSpeed = Convert.ToDouble(parsedValues[2]);
            double movingSpeed = Convert.ToDouble(parsedValues[3]);
            
            // parsedValues 4: AnimationStyle as string
            AnimationStyle animationStyle = (AnimationStyle)Enum.Parse(
                typeof(AnimationStyle), Convert.ToString(parsedValues[4]));

            // parsedValues 5: Transition as string
            Transition transition = (Transition)Enum.Parse(
                typeof(Transition), Convert.ToString(parsedValues[5]));

            // parsedValues 6: Centerpoint as string
            Centerpoint centerpoint = (Centerpoint)Enum.Parse(
                typeof(Centerpoint), Convert.ToString(parsedValues[6]));

            // change speed if animationStyle is Beat
            if (animationStyle == AnimationStyle.Beat)
            {
                // Quadruples only the divisor of the delay between tracks, so the spread shrinks
                // to a quarter. The keyframe spacing inside the Animate methods uses index 3 and
                // is not changed here.
                animationSpeed *= 4;
            }

            double timeOffsetGroup = 0;
            List<string> changedToTrackMotion2D = new List<string>();
            Timecode animationStart;
            TrackMotionKeyframe animationKeyframe;
            foreach (VideoTrack trackToAnimate in videoTrackList)
            {
                // Keyframe 0 is treated as the track's resting size and position. The Animate
                // methods scale from it, and GetTimeOffsetGroup measures its position.
                animationKeyframe = trackToAnimate.TrackMotion.MotionKeyframes[0];
                timeOffsetGroup = GetTimeOffsetGroup(
                    animationKeyframe,
                    direction,
                    centerpoint,
                    animationSpeed);

                // A delay that works out to 150 puts this track's emphasis at emphasis plus new
                // Timecode(150). A negative delay makes the track fire before the shared emphasis.
                animationStart = emphasis + new Timecode(timeOffsetGroup);

                // Fill list "changedToTrackMotion2D" with names of tracks that had to be changed to 2D
                // Needed for AnimationType.Pulse3D
                switch (animationType)
                {
                    case AnimationType.Pulse:
                        AnimatePulse(
                            trackToAnimate, 
                            animationKeyframe, 
                            animationStart,
                            amplitude, 
                            movingSpeed,
                            animationStyle);
                        break;
                    case AnimationType.Pulse3D:
                        // The list is passed in and the returned one is kept, so track names
                        // gathered for earlier tracks reach the message after the loop.
                        changedToTrackMotion2D = Global.SetTrackMotionTo3D(
                            trackToAnimate,
                            changedToTrackMotion2D,
                            compositingMode);
                        AnimatePulse3D(
                            trackToAnimate,
                            animationKeyframe,
                            animationStart,
                            amplitude,
                            movingSpeed,
                            animationStyle);
                        break;
                    case AnimationType.FlashBang:
                        AnimateFlashbang(
                            trackToAnimate,
                            animationKeyframe,
                            animationStart,
                            amplitude,
                            movingSpeed,
                            animationStyle);
                        break;
                    // Bahnboard adds no keyframes, but the transition below still runs for it.
                    case AnimationType.Bahnboard:
                        break;
                    default:
                        MessageBox.Show("Animation not implemented yet");
                        break;
                }
                if (Global.Debug)
                {
                    MessageBox.Show("Calling CreateTransitionAtTimecode");
                }
                // The unshifted emphasis is used to find the event, and the track's shifted start
                // is used as the new cut time. This runs for every type, including the ones that
                // added nothing.
                CreateTransitionAtTimecode(
                    trackToAnimate,
                    emphasis,
                    animationStart,
                    transition,
                    animationStyle);
            }
            // Reports, once for the whole list, the tracks whose compositing mode
            // SetTrackMotionTo3D changed, so the user can undo.
            if (changedToTrackMotion2D.Count > 0)
            {
                MessageBox.Show("Some Tracks had to be changed to a different CompositeMode. " + 
                    "If this was undesired, undo this action.\nList of Tracks:\n\n" +
                    String.Join(Environment.NewLine,changedToTrackMotion2D), 
                    "Changed TrackMotion Compositing Mode");
            }
        }

        /// <summary>
        /// Moves the event at the emphasis on each FX track by the delay that CreateGroupAnimation
        /// gives a track at that track's keyframe-0 position. It reads indices 0, 2, 4 and 6 of the
        /// same parameter array, so the two calls must receive the same array.
        /// </summary>
        public static void OffsetFXTrackPosition(
            List<VideoTrack> videoTrackList,
            Timecode emphasis,
            AnimationType animationType,
            object[] parsedValues)
        {
            // parsedValues 0: Direction as string
            Direction direction = (Direction)Enum.Parse(
                typeof(Direction), Convert.ToString(parsedValues[0]));

            // parsedValues 2: animation speed
            double animationSpeed = Convert.ToDouble(parsedValues[2]);

            // parsedValues 4: AnimationStyle as string
            AnimationStyle animationStyle = (AnimationStyle)Enum.Parse(
                typeof(AnimationStyle), Convert.ToString(parsedValues[4]));

            // parsedValues 6: Centerpoint as string
            Centerpoint centerpoint = (Centerpoint)Enum.Parse(
                typeof(Centerpoint), Convert.ToString(parsedValues[6]));

            // Beat multiplies the speed by four, as in CreateGroupAnimation.
            if (animationStyle == AnimationStyle.Beat)
            {
                animationSpeed *= 4;
            }

            // The parameters are parsed before this check, so a malformed array throws even when
            // the type is not FlashBang.
            if (animationType != AnimationType.FlashBang)
            {
                return;
            }
            // The list holds the FX tracks that PrepareFXTrack returned, whether newly copied
            // right after the base track or found among its children.
            foreach(VideoTrack selectedVideoTrack in videoTrackList)
            {
                int index = Global.GetIndexOfEventAtTimecode(
                    selectedVideoTrack,
                    emphasis);

                TrackMotionKeyframe animationKeyframe = selectedVideoTrack.TrackMotion.MotionKeyframes[0];
                // Uses the FX track's own keyframe 0 and the same speed divisor as
                // CreateGroupAnimation, including the Beat factor.
                double timeOffsetGroup = GetTimeOffsetGroup(
                    animationKeyframe,
                    direction,
                    centerpoint,
                    animationSpeed);


                VideoEvent vEvent = selectedVideoTrack.Events[index] as VideoEvent;
                // Passing the unchanged length shifts the event rather than stretching it. An
                // event starting at emphasis minus Timecode(250) with a delay of 200 then starts
                // at emphasis minus Timecode(50).
                vEvent.AdjustStartLength(vEvent.Start + new Timecode(timeOffsetGroup), vEvent.Length, false);
            }

        }

        /// <summary>
        /// Adds a scale pulse around emphasisTime. Only the peak and the dip get explicit sizes,
        /// taken from the resting keyframe. The outer keyframes bound the pulse without being given
        /// sizes here. Nothing is added when this track has no event at the emphasis.
        /// </summary>
        private static void AnimatePulse(
            VideoTrack videoTrack,
            TrackMotionKeyframe scalingKeyframe,
            Timecode emphasisTime,
            double amplitude,
            double animationSpeed,
            AnimationStyle animationStyle)
        {
            // create Motion Keyframes
            // setVideoKeyframeType
            TrackMotionKeyframe motionKeyframe;

            int index = Global.GetIndexOfEventAtTimecode(
                videoTrack,
                emphasisTime);
            if (index < 0) { return; }



            // Smooth and Punch place four keyframes. With animationSpeed 2 they sit at +500 ms, at
            // the emphasis, at -166.5 ms and at -500 ms.
            if (animationStyle != AnimationStyle.Beat)
            {
                // jump into regular zoom
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                emphasisTime + Timecode.FromMilliseconds(1000 / animationSpeed));
                motionKeyframe.Type = VideoKeyframeType.Linear;

                // Zoom up
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                emphasisTime);
                motionKeyframe.Type = VideoKeyframeType.Smooth;
                // Amplitude 2 gives 1 + 10/100, so the peak is 1.1 times the resting width and
                // height.
                motionKeyframe.Width = scalingKeyframe.Width * (1 + amplitude * 5 / 100);
                motionKeyframe.Height = scalingKeyframe.Height * (1 + amplitude * 5 / 100);

                // jump down
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                    emphasisTime - Timecode.FromMilliseconds(333 / animationSpeed));
                // Punch makes the dip's curve linear. Smooth keeps it smooth.
                motionKeyframe.Type = animationStyle == AnimationStyle.Punch ?
                    VideoKeyframeType.Linear : VideoKeyframeType.Smooth;
                // The dip before the peak shrinks by amplitude × 2 percent. Amplitude 2 gives 0.96
                // of the resting size.
                motionKeyframe.Width = scalingKeyframe.Width * (1 - amplitude * 2 / 100);
                motionKeyframe.Height = scalingKeyframe.Height * (1 - amplitude * 2 / 100);

                // jump back into regular zoom
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                emphasisTime - Timecode.FromMilliseconds(1000 / animationSpeed));
                motionKeyframe.Type = VideoKeyframeType.Smooth;
            }
            else
            {
                // keyframetype linear, zoom in
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                emphasisTime + Timecode.FromMilliseconds(500 / animationSpeed));
                motionKeyframe.Type = VideoKeyframeType.Linear;

                // zoom up fast
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                    emphasisTime);
                motionKeyframe.Type = VideoKeyframeType.Fast;
                motionKeyframe.Width = scalingKeyframe.Width * (1 + amplitude * 5 / 100);
                motionKeyframe.Height = scalingKeyframe.Height * (1 + amplitude * 5 / 100);

                // jump back to regular zoom fast
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                    emphasisTime - Timecode.FromMilliseconds(100 / animationSpeed));
                motionKeyframe.Type = VideoKeyframeType.Linear;
            }
        }

        /// <summary>
        /// Writes an opacity dip into the track's Fade envelope, creating the envelope when the
        /// track has none. Every point is at 1.0 except the emphasis point, which is 1 − 0.25 ×
        /// amplitude. Amplitude 2 gives 0.5 and amplitude 4 gives 0. Nothing is added when this
        /// track has no event at the emphasis.
        /// </summary>
        private static void AnimateFlashbang(
            VideoTrack videoTrack,
            TrackMotionKeyframe scalingKeyframe,
            Timecode emphasisTime,
            double amplitude,
            double animationSpeed,
            AnimationStyle animationStyle)
        {
            int index = Global.GetIndexOfEventAtTimecode(
                videoTrack,
                emphasisTime);

            if (index < 0) { return; }

            // check if envelope exists
            if (!videoTrack.Envelopes.HasEnvelope(EnvelopeType.Fade))
            {
                Envelope envelope = new Envelope(EnvelopeType.Fade);
                videoTrack.Envelopes.Add(envelope);
            }
            // Looked up again after the possible Add, so one path serves both a new envelope and
            // an existing one.
            Envelope animationEnvelope = videoTrack.Envelopes.FindByType(EnvelopeType.Fade);

            EnvelopePoint animationPoint;
            Timecode keyframeTimecode;

            if (animationStyle != AnimationStyle.Beat)
            {
                // jump into regular opacity
                keyframeTimecode = emphasisTime + Timecode.FromMilliseconds(1000 / animationSpeed);
                animationPoint = new EnvelopePoint(keyframeTimecode, 1.0, CurveType.Smooth);
                animationEnvelope.Points.Add(animationPoint);

                // Dim out
                keyframeTimecode = emphasisTime;
                animationPoint = new EnvelopePoint(
                    keyframeTimecode,
                    1.0 - 0.25 * amplitude,
                    CurveType.Fast);
                animationEnvelope.Points.Add(animationPoint);

                // jump down
                if (animationStyle == AnimationStyle.Smooth)
                {
                    keyframeTimecode = emphasisTime - Timecode.FromMilliseconds(333 / animationSpeed);
                    animationPoint = new EnvelopePoint(
                        keyframeTimecode,
                        1.0,
                        CurveType.Fast);
                    animationEnvelope.Points.Add(animationPoint);

                    // jump back into regular opacity
                    keyframeTimecode = emphasisTime - Timecode.FromMilliseconds(1000 / animationSpeed);
                    animationPoint = new EnvelopePoint(keyframeTimecode, 1.0, CurveType.Fast);
                    animationEnvelope.Points.Add(animationPoint);
                }
                else
                {
                    keyframeTimecode = emphasisTime - Timecode.FromMilliseconds(1000 / animationSpeed);
                    animationPoint = new EnvelopePoint(
                        keyframeTimecode,
                        1.0,
                        CurveType.Smooth);
                    animationEnvelope.Points.Add(animationPoint);
                }
            }
            else
            {
                // jump back into regular opacity
                keyframeTimecode = emphasisTime + Timecode.FromMilliseconds(500 / animationSpeed);
                animationPoint = new EnvelopePoint(keyframeTimecode, 1.0, CurveType.Smooth);
                animationEnvelope.Points.Add(animationPoint);

                // Dim out
                keyframeTimecode = emphasisTime;
                animationPoint = new EnvelopePoint(
                    keyframeTimecode,
                    1.0 - 0.25 * amplitude,
                    CurveType.Linear);
                animationEnvelope.Points.Add(animationPoint);

                // jump back into regular opacity
                keyframeTimecode = emphasisTime - Timecode.FromMilliseconds(100 / animationSpeed);
                animationPoint = new EnvelopePoint(keyframeTimecode, 1.0, CurveType.Smooth);
                animationEnvelope.Points.Add(animationPoint);
                
            }
        }

        /// <summary>
        /// Uses the same timing as AnimatePulse but moves PositionZ instead of scaling. It relies
        /// on the track already being in 3D motion, which CreateGroupAnimation arranges before
        /// calling it. Nothing is added when this track has no event at the emphasis.
        /// </summary>
        private static void AnimatePulse3D(
            VideoTrack videoTrack,
            TrackMotionKeyframe scalingKeyframe,
            Timecode emphasisTime,
            double amplitude,
            double animationSpeed,
            AnimationStyle animationStyle)
        {
            // create Motion Keyframes
            // setVideoKeyframeType
            TrackMotionKeyframe motionKeyframe;

            int index = Global.GetIndexOfEventAtTimecode(
                videoTrack,
                emphasisTime);
            if (index < 0) { return; }
           

            // One eighth of the mean of the resting width and height. For a 1920 by 1080 keyframe
            // that is 1500 / 8 = 187.5, so amplitude 2 puts the peak at Z −375 and the dip at +75.
            double maximumZValue = (scalingKeyframe.Width + scalingKeyframe.Height) / 2 / 8;

            if (animationStyle != AnimationStyle.Beat)
            {
                // jump into regular zoom
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                emphasisTime + Timecode.FromMilliseconds(1000 / animationSpeed));
                motionKeyframe.Type = VideoKeyframeType.Linear;

                // Zoom up
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                emphasisTime);
                motionKeyframe.Type = VideoKeyframeType.Smooth;
                motionKeyframe.PositionZ = -maximumZValue * amplitude;

                // jump down
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                    emphasisTime - Timecode.FromMilliseconds(333 / animationSpeed));
                motionKeyframe.Type = animationStyle == AnimationStyle.Punch ?
                    VideoKeyframeType.Linear : VideoKeyframeType.Smooth;
                // The dip moves the opposite way from the peak by a fifth of the peak's distance.
                motionKeyframe.PositionZ = maximumZValue * amplitude * 0.2;

                // jump back into regular zoom
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                emphasisTime - Timecode.FromMilliseconds(1000 / animationSpeed));
                motionKeyframe.Type = VideoKeyframeType.Smooth;
            }
            else
            {
                // keyframetype linear, zoom in
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                emphasisTime + Timecode.FromMilliseconds(500 / animationSpeed));
                motionKeyframe.Type = VideoKeyframeType.Linear;

                // zoom up fast
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                    emphasisTime);
                motionKeyframe.Type = VideoKeyframeType.Fast;
                motionKeyframe.PositionZ = -maximumZValue * amplitude;

                // jump back to regular zoom fast
                motionKeyframe = videoTrack.TrackMotion.InsertMotionKeyframe(
                    emphasisTime - Timecode.FromMilliseconds(100 / animationSpeed));
                motionKeyframe.Type = VideoKeyframeType.Linear;
            }
        }

        /// <summary>
        /// Moves the cut next to the event under emphasisTime to transitionTime, which is the
        /// track's delayed emphasis. It does nothing for None, when no event lies at emphasisTime,
        /// or when the needed neighbour does not exist. Both the IntoNext and FromLast edits keep
        /// the moved event's end where it was.
        /// </summary>
        private static void CreateTransitionAtTimecode(
            VideoTrack videoTrack,
            Timecode emphasisTime,
            Timecode transitionTime,
            Transition transition,
            AnimationStyle animationStyle)
        {
            if (transition == Transition.None)
            {
                // Do nothing
            }
            else
            {
                // Stays zero for the plain variants. For the FX variants it becomes an overlap on
                // each side of the cut: Timecode(100) for Smooth, Timecode(40) for Beat and Punch.
                Timecode fxAmount = new Timecode(0);
                if (transition == Transition.FromLastFX || transition == Transition.IntoNextFX)
                {
                    switch (animationStyle)
                    {
                        case AnimationStyle.Smooth:
                            fxAmount = new Timecode(100);
                            break;
                        case AnimationStyle.Beat:
                            fxAmount = new Timecode(40);
                            break;
                        case AnimationStyle.Punch:
                            fxAmount = new Timecode(40);
                            break;
                        default:
                            MessageBox.Show("This can't happen. Reached the end of animationStyle in CreateTransitionAtTimecode");
                            fxAmount = new Timecode(0);
                            break;
                    }
                }
                // Find VideoEvents
                int indexOfEmphasis = Global.GetIndexOfEventAtTimecode(
                    videoTrack,
                    emphasisTime);

                if (indexOfEmphasis < 0)
                {
                    // indexOfEmphasis is -1 only happend when there is no videoEvent at the given time
                    // In this case, transition can't happen and function is aborted
                    return;
                }

                // if start of end of videoEvent is emphasisTime, but not at the end of track video events, adjust indexOfEmphasis
                if (indexOfEmphasis + 1 <= (videoTrack.Events.Count - 1) &&
                    videoTrack.Events[indexOfEmphasis + 1].Start == emphasisTime)
                {
                    // Into is turned into From here, so that after moving the index to the later
                    // event the same cut is still edited.
                    indexOfEmphasis++;
                    if (transition == Transition.IntoNext)
                    {
                        transition = Transition.FromLast;
                    }
                    if (transition == Transition.IntoNextFX)
                    {
                        transition = Transition.FromLastFX;
                    }
                }

                /* // make transition into next
                 * Take crop off of current video, increase length by crop
                 * Take crop of next video, 
                 */
                if ((transition == Transition.IntoNext || transition == Transition.IntoNextFX)
                    && indexOfEmphasis + 1 <= (videoTrack.Events.Count - 1))
                {
                    // How far the next event's start moves back. If the next event starts at
                    // Timecode(1000), with transitionTime Timecode(900) and fxAmount Timecode(40),
                    // its start goes to 860 and fadeIn is 140.
                    Timecode fadeIn = videoTrack.Events[indexOfEmphasis + 1].Start - transitionTime + fxAmount;
                    Timecode currentEventEnd = videoTrack.Events[indexOfEmphasis + 1].End;
                    // In that example the current event now ends at 940, so the two events overlap
                    // from 860 to 940.
                    videoTrack.Events[indexOfEmphasis].End = transitionTime + fxAmount;

                    // The length runs from the new start to the old end, so the end stays.
                    videoTrack.Events[indexOfEmphasis + 1].AdjustStartLength(
                        transitionTime - fxAmount,
                        currentEventEnd - transitionTime + fxAmount,
                        true);

                    // Passes the next event and its start shift (fadeIn) to the Global method that
                    // handles OFX keyframes after a start moves backwards.
                    Global.AdjustOFXKeyframesAfterVideoEventStartMovedBackwards(
                        videoTrack.Events[indexOfEmphasis + 1] as VideoEvent, fadeIn);
                }

                /* // make transition from last
                 * Take crop off of current video
                 * Move length of current video earlier by transtion
                 * Take crop of previous video, increase length by this crop
                 * 
                 */

                if ((transition == Transition.FromLast || transition == Transition.FromLastFX) &&
                    indexOfEmphasis > 0)
                {


                    // The current start moves to the cut minus the overlap, and this move is passed
                    // on so its OFX keyframes keep their timing.
                    Timecode fadeOut = transitionTime - videoTrack.Events[indexOfEmphasis].Start - fxAmount;
                    // For an event starting at Timecode(1000), with transitionTime Timecode(1100)
                    // and fxAmount 0, the start moves to 1100 and fadeOut is 100.
                    Timecode currentEventEnd = videoTrack.Events[indexOfEmphasis].End;

                    videoTrack.Events[indexOfEmphasis].AdjustStartLength(
                        transitionTime - fxAmount,
                        currentEventEnd - transitionTime + fxAmount,
                        true);

                    Global.AdjustOFXKeyframesAfterVideoEventStartMovedForwards(
                        videoTrack.Events[indexOfEmphasis] as VideoEvent, fadeOut);

                    // The previous event now ends at the cut plus the overlap, so with fxAmount 0
                    // it meets the moved start exactly.
                    videoTrack.Events[indexOfEmphasis - 1].End = transitionTime + fxAmount;
                }
            }
        }

        /// <summary>
        /// Finds or creates the FX track under videoTrack and adds a white colour event from
        /// startTime to endTime to it. An existing FX track is a child, nested below a compositing
        /// parent, that is flagged under fxGuid. When that track already has an event in the span,
        /// nothing is added and -1 is returned. Otherwise the returned index is where the new event
        /// was placed.
        /// </summary>
        public static int PrepareFXTrack(
            VideoTrack videoTrack,
            AnimationType animationType,
            Timecode startTime,
            Timecode endTime)
        {
            Vegas vegas = Global.Vegas;
            VideoTrack fxTrack = null;
            int fxTrackIndex = -1;
            int baseTrackNestingLevel = videoTrack.CompositeNestingLevel;

            if (videoTrack.IsCompositingParent)
            {
                // The scan starts at the track right below the parent. It continues while tracks
                // are nested deeper than the parent and stops at the first flagged one.
                VideoTrack possibleFXTrack = vegas.Project.Tracks[videoTrack.Index + 1] as VideoTrack;

                int nestingLevelNextTrack = possibleFXTrack.CompositeNestingLevel;

                while (nestingLevelNextTrack > baseTrackNestingLevel && fxTrackIndex < 0)
                {
                    if (Convert.ToBoolean(possibleFXTrack.CustomData.GetObject(Global.fxGuid)))
                    {
                        fxTrackIndex = possibleFXTrack.Index;
                        fxTrack = possibleFXTrack;

                        int videoEventIndex = Global.GetIndexOfFirstEventInTimeFrame(
                            fxTrack,
                            startTime,
                            endTime);
                        // A busy span on the FX track makes the whole method return -1 before any
                        // change. Run then treats the base track as overloaded.
                        if (videoEventIndex >= 0)
                        {
                            return -1;
                        }
                        

                        // A flagged track with a free span is reused as it is, so no copy is made.
                        break;
                    }
                    else
                    {
                        // Non-video tracks are skipped, and the search ends with the project.
                        int nextIndex = possibleFXTrack.Index + 1;
                        while (nextIndex < vegas.Project.Tracks.Count && !vegas.Project.Tracks[nextIndex].IsVideo())
                        {
                            nextIndex++;
                        }
                        if (nextIndex == vegas.Project.Tracks.Count)
                        {
                            break;
                        }
                        possibleFXTrack = vegas.Project.Tracks[nextIndex] as VideoTrack;
                        nestingLevelNextTrack = possibleFXTrack.CompositeNestingLevel;
                    }
                }
            }

            // No flagged child was found, so a copy of the base track becomes the FX track.
            if (fxTrackIndex < 0)
            {
                fxTrack = Global.CopyVideoTrack(
                   videoTrack,
                   false,
                   true);

                TrackGroup groupOfSelectedTrack = vegas.Project.GetTrackGroupOfTrack(videoTrack.Index);
                // A copy of a grouped track is grouped with its base if the copy landed outside
                // any group. The selection is cleared first, so GroupSelectedTracks joins only
                // these two tracks.
                if (groupOfSelectedTrack != null)
                {
                    TrackGroup groupOfNewTrack = vegas.Project.GetTrackGroupOfTrack(fxTrack.Index);
                    if (groupOfNewTrack == null)
                    {
                        foreach(Track track in vegas.Project.Tracks)
                        {
                            track.Selected = false;
                        }
                        videoTrack.Selected = true;
                        fxTrack.Selected = true;
                        vegas.Project.GroupSelectedTracks();
                    }
                }
            }
            if (Global.Debug)
            {
                MessageBox.Show("CopyVideoTrack done");
            }
            // Prepare track for FX
            fxTrack.CompositeNestingLevel = baseTrackNestingLevel + 1;
            fxTrack.CustomData.SetObject(Global.fxGuid, true);
            videoTrack.ParentCompositeMode = videoTrack.CompositeMode;

            // Add Video Event
            Media colorMedia = Global.GetColorMedia("White") ?? Global.GenerateColor("White");
                       
            VideoEvent newVideoEvent = fxTrack.AddVideoEvent(
                startTime,
                endTime - startTime);
            newVideoEvent.AddTake(colorMedia.GetVideoStreamByIndex(0));

            // The scale factor is read from the FX track's custom data, not from the panel's
            // parameters.
            double fxAmp = Convert.ToDouble(
                fxTrack.CustomData.GetObject(Global.factorGuid));
           
            // The ratio is the first ProjectSettings entry divided by the second. The cast makes
            // it a double division.
            VideoMotionVertex vertex = Global.GetScaleVertex(
                fxAmp,
                (double)Global.ProjectSettings[0] / Global.ProjectSettings[1]);
            newVideoEvent.VideoMotion.Keyframes[0].Type = VideoKeyframeType.Linear;
            newVideoEvent.VideoMotion.Keyframes[0].ScaleBy(vertex);

            Global.CopyEffectsFromTrackInfo(newVideoEvent);

            // The index is read after all the changes above, so it is the FX track's current
            // position in the project.
            return fxTrack.Index;
        }

        /// <summary>
        /// Uses the same search as PrepareFXTrack to find the flagged FX child. When that child has
        /// an event in the span, the event is stretched to cover at least startTime to endTime and
        /// is never shortened. For example, an event from 200 to 600 with a span from 100 to 800
        /// becomes 100 to 800.
        /// </summary>
        public static void AdjustExistingFXEvent(
            VideoTrack videoTrack,
            Timecode startTime,
            Timecode endTime)
        {
            Vegas vegas = Global.Vegas;
            VideoTrack fxTrack;
            int fxTrackIndex = -1;
            int baseTrackNestingLevel = videoTrack.CompositeNestingLevel;

            if (videoTrack.IsCompositingParent)
            {
                VideoTrack possibleFXTrack = vegas.Project.Tracks[videoTrack.Index + 1] as VideoTrack;

                int nestingLevelNextTrack = possibleFXTrack.CompositeNestingLevel;

                while (nestingLevelNextTrack > baseTrackNestingLevel && fxTrackIndex < 0)
                {
                    if (Convert.ToBoolean(possibleFXTrack.CustomData.GetObject(Global.fxGuid)))
                    {
                        fxTrackIndex = possibleFXTrack.Index;
                        fxTrack = possibleFXTrack;

                        int videoEventIndex = Global.GetIndexOfFirstEventInTimeFrame(
                            fxTrack,
                            startTime,
                            endTime);
                        
                        if (videoEventIndex >= 0)
                        {
                            VideoEvent vEvent = fxTrack.Events[videoEventIndex] as VideoEvent;
                            if (startTime < vEvent.Start)
                            {
                                Timecode addLength = vEvent.Start - startTime;
                                // Moving the start back while adding the same amount to the length
                                // keeps the event's end in place.
                                vEvent.AdjustStartLength(
                                    startTime,
                                    vEvent.Length + addLength,
                                    false);
                            }
                            if (vEvent.End < endTime)
                            {
                                vEvent.End = endTime;
                            }
                        }

                        break;
                    }
                    else
                    {
                        // Unlike PrepareFXTrack, this step moves to the very next track without
                        // skipping non-video tracks.
                        possibleFXTrack = vegas.Project.Tracks[possibleFXTrack.Index + 1] as VideoTrack;
                        nestingLevelNextTrack = possibleFXTrack.CompositeNestingLevel;
                    }
                }
            }
        }
        #endregion

        #region offsets
        /// <summary>
        /// Recomputed on each call, and CreateGroupAnimation calls it once per track through
        /// GetTimeOffsetGroup. Screen leaves the new array at 0,0. Track averages the keyframe-0
        /// positions of the selected tracks. Video averages the centres of the selected events'
        /// first video-motion keyframes, converted to track-motion coordinates so they compare with
        /// track positions.
        /// </summary>
        private static double[] GetCenterPoint(Centerpoint centerpoint)
        {
            double[] centerPoint = new double[2];
            if (centerpoint == Centerpoint.Track)
            {
                List<VideoTrack> validTracks = Global.GetSelectedVideoTracks();
                List<double[]> trackCenterpointsList = new List<double[]>();
                foreach (VideoTrack trackPosition in validTracks)
                {
                    double[] trackCenterpoint = new double[2];

                    trackCenterpoint[0] = trackPosition.TrackMotion.MotionKeyframes[0].PositionX;
                    trackCenterpoint[1] = trackPosition.TrackMotion.MotionKeyframes[0].PositionY;

                    trackCenterpointsList.Add(trackCenterpoint);
                }
                centerPoint = Global.GetAverageCenterPoint(trackCenterpointsList);
            }

            if (centerpoint == Centerpoint.Video)
            {
                List<VideoEvent> selectedEvents = Global.GetSelectedVideoEvents();
                List<double[]> centerpointsList = new List<double[]>();
                foreach (VideoEvent vEvent in selectedEvents)
                {
                    double[] tempCenterpoint = Global.GetCenterPointOfVideoMotion(vEvent.VideoMotion.Keyframes[0].Bounds);
                    tempCenterpoint = Global.ConvertVideoToTrackMotion(tempCenterpoint);
                    centerpointsList.Add(tempCenterpoint);
                }
                centerPoint = Global.GetAverageCenterPoint(centerpointsList);
            }

            return centerPoint;
        }
        /// <summary>
        /// Turns the track's offset from the centre point into a delay and divides it by the given
        /// speed. With the track at X 400, centre X 0 and speed 2, Right gives 200 and Left gives
        /// −200, so tracks on the left fire earlier. UpRight with X 400 and Y 200 gives (200 + 400)
        /// / 2 / 2 = 150.
        /// </summary>
        private static double GetTimeOffsetGroup(
            TrackMotionKeyframe keyframe,
            Direction direction,
            Centerpoint centerpoint,
            double movingSpeed)
        {
            double[] centerPoint = GetCenterPoint(centerpoint);
            double xOffset = keyframe.PositionX - centerPoint[0];
            double yOffset = keyframe.PositionY - centerPoint[1];

            double timeOffset;

            switch (direction)
            {
                case Direction.FromCenter:
                    // FromCenter gives only distances that are zero or positive, so tracks at the
                    // centre fire first and those further out fire later.
                    timeOffset = Math.Sqrt(xOffset * xOffset + yOffset * yOffset);
                    break;

                case Direction.Up:
                    timeOffset = yOffset;
                    break;

                case Direction.UpRight:
                    timeOffset = (yOffset + xOffset) / 2;
                    break;

                case Direction.Right:
                    timeOffset = xOffset;
                    break;

                case Direction.DownRight:
                    timeOffset = (yOffset * -1 + xOffset) / 2;
                    break;

                case Direction.Down:
                    timeOffset = yOffset * -1;
                    break;

                case Direction.DownLeft:
                    timeOffset = (yOffset * -1 - xOffset)/2;
                    break;

                case Direction.Left:
                    timeOffset = xOffset * -1;
                    break;

                case Direction.UpLeft:
                    timeOffset = (yOffset - xOffset) / 2;
                    break;

                case Direction.None:
                    timeOffset = 0;
                    break;

                default:
                    MessageBox.Show("This can't happen. Reached the end of direction in GetTimeOffsetGroup");
                    timeOffset = 0;
                    break;
            }

            return timeOffset / movingSpeed;
        }

        /// <summary>
        /// Derives a delay from the track's grid cell, read from its custom data, and the grid
        /// size. frameLength is 1000000 divided by the sum of ProjectSettings entries 0 and 2, then
        /// by columns + rows. The row and column terms are added, square-rooted, and divided by
        /// movingSpeed.
        /// </summary>
        private static double GetTimeOffsetSequential(
            VideoTrack videoTrack,
            double movingSpeed)
        {
            int column = Convert.ToInt32(videoTrack.CustomData.GetObject(Global.thisColumnGuid));
            int row = Convert.ToInt32(videoTrack.CustomData.GetObject(Global.thisRowGuid));
            int columns = Convert.ToInt32(videoTrack.CustomData.GetObject(Global.columnsGuid));
            int rows = Convert.ToInt32(videoTrack.CustomData.GetObject(Global.rowsGuid));

            double frameLength = (1000000 / (Global.ProjectSettings[0] + Global.ProjectSettings[2]) / (columns + rows));
            
            // If entries 0 and 2 sum to 2000 and the grid is 2 rows by 3 columns, frameLength is
            // 500 / 5 = 100. Row 1, column 3 then gives 2 + 300 = 302, whose square root is about
            // 17.38.
            double timePerVideo = (row * rows) + (column * frameLength);
            timePerVideo = Math.Sqrt(timePerVideo);
            return timePerVideo / movingSpeed;
        }


        #endregion     

    }
}
