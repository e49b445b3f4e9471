/*
 * Builds a docked panel that hosts a FormTrackAssigner table, and provides static routines that
 * edit the open project through Global.Vegas. Run turns five parsed UI values into a set of target
 * video tracks and a time span taken from markers, a region or the loop selection. It then gives
 * each target track the trimmed, scaled events of one source list. Other routines spread video
 * motion keyframes or effects from one event to others that share its media, or delete events
 * whose media is not selected in a track group. They also drive a three-step extended display
 * flow: MakeIntoExtendedDisplay1 creates temporary tracks marked with extendTrackGuid,
 * MakeIntoExtendedDisplay2 rescales matching events from them, and FinishExtendedDisplay deletes
 * them. Several loops use up a working list of selected events by removing every entry that shares
 * media with its first entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using static ZalvaRa.Global;

namespace ZalvaRa
{
    /// <summary>
    /// A ThemedPanel that docks a FormTrackAssigner table over its whole area; the static methods
    /// below act on the project through Global.Vegas and need no instance of the panel.
    /// </summary>
    class TrackAssigner : ThemedPanel
    {
        /// <summary>
        /// Set once in InitializeComponent; the assignment compiles only because FormTrackAssigner
        /// is a TableLayoutPanel, so the table's layout members are reachable through this field.
        /// </summary>
        public TableLayoutPanel table;

        public TrackAssigner()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The table is docked Fill with AutoSize so it follows the panel's size. An exception here
        /// is shown in a message box and swallowed, so the panel can still be constructed, possibly
        /// with table left null.
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                table = new FormTrackAssigner
                {
                    Location = new Point(0, 0),
                    Name = "TrackAssignerTable",
                    AutoSize = true,
                    Dock = DockStyle.Fill
                };
                Controls.Add(table);

                BorderStyle = System.Windows.Forms.BorderStyle.None;
            }
            catch (Exception e)
            {
                MessageBox.Show("Catcher caught an Error. \n \nPlease inform me at: support@tool-maker.example \n\n" + e.Message);
            }
        }

        /// <summary>
        /// Only shows a message; nothing in the project is changed.
        /// </summary>
        public void HandleInvoke()
        {
            MessageBox.Show("You have invoked Track Assigner");
        }

        /// <summary>
        /// parsedValues is read by position: group index, allowTrackRepeat, randomizeOrder, a
        /// CutMode name, compositeParentMode. Any exception thrown inside, from a bad conversion to
        /// an out-of-range index, ends the run with the message box in the catch.
        /// </summary>
        public static void Run(object[] parsedValues)
        {
            try
            {

                if (Global.Debug) { MessageBox.Show("Entered TrackAssigner.Run()"); }

                Vegas vegas = Global.Vegas;

                // These conversions throw on values of the wrong shape, and no project edit has
                // happened yet when they do.
                int selectedGroupIndex = Convert.ToInt32(parsedValues[0]);
                bool allowTrackRepeat = Convert.ToBoolean(parsedValues[1]);
                bool randomizeOrder = Convert.ToBoolean(parsedValues[2]);
                // Enum.Parse is case-sensitive here, so the name must be spelled exactly Marker,
                // Region or Selection; a numeric string also parses, and a value outside the three
                // falls to the default case of GetTargetTimecodes.
                CutMode cutMode = (CutMode)Enum.Parse(typeof(CutMode), Convert.ToString(parsedValues[3]));
                bool compositeParentMode = Convert.ToBoolean(parsedValues[4]);

                // Taken before any copying so that SelectVideoEvents can reapply this same
                // selection after all target tracks are filled.
                List <VideoEvent> startEvents = Global.GetSelectedVideoEvents();

                bool wantsAllSelectedTracks = false;

                // The entry after the last group, whose index equals the number of track groups,
                // means "use every selected video track"; any other value indexes into TrackGroups.
                if (selectedGroupIndex == vegas.Project.TrackGroups.Count) { wantsAllSelectedTracks = true; }

                if (Global.Debug) { MessageBox.Show("set parsedValues, getting selected tracks"); }

                List<VideoTrack> videoTrackList = new List<VideoTrack>();

                // Only tracks that are both selected and video become targets, in the order of
                // vegas.Project.Tracks, which fixes the order of the round-robin pick below.
                if (wantsAllSelectedTracks)
                {
                    foreach (Track singleTrack in vegas.Project.Tracks)
                    {
                        if (singleTrack.Selected && singleTrack.IsVideo())
                        {
                            videoTrackList.Add(singleTrack as VideoTrack);
                        }
                    }
                }
                else
                {
                    // selectedGroupIndex must be a valid TrackGroups index here, or the indexer throws
                    // and the outer catch shows the error.
                    TrackGroup selectedTrackGroup = vegas.Project.TrackGroups[selectedGroupIndex];
                    // Group members are taken whether or not they are selected; audio tracks in
                    // the group are skipped.
                    foreach (Track singleTrack in selectedTrackGroup)
                    {
                        if (!singleTrack.IsVideo()) { continue; }
                        videoTrackList.Add(singleTrack as VideoTrack);
                    }
                }

                //Check if any selected Events are in Track or TrackGroup we target
                bool wantsAbort = CheckForSelectedEvents(videoTrackList);

                // The check runs before markers, regions or source lists are looked at, so an
                // abort here leaves the project untouched.
                if (wantsAbort)
                {
                    MessageBox.Show("There are selected events in the targeted TrackGroup or track selection. \n\nAborting...", "Error");
                    return;
                }

                //Marker
                int targetMarkerIndex = 0;
                if (cutMode == CutMode.Marker)
                {
                    // The returned marker and the one after it bound the span in
                    // GetTargetTimecodes, so a negative result means there is no usable pair
                    // around the cursor.
                    targetMarkerIndex = GetMarkerBeforeCursorPosition();
                    if (targetMarkerIndex < 0)
                    {
                        MessageBox.Show("Cursor does not have markers to both sides. Aborting...");
                        return;
                    }
                }

                if (Global.Debug) { MessageBox.Show("Checking CutMode and getting indices"); }

                //Region
                int targetRegionIndex = 0;
                if (cutMode == CutMode.Region)
                {
                    // The region at this index gives both ends of the span; -1 is the not-found
                    // result that stops the run.
                    targetRegionIndex = GetRegionBeforeCursorPosition();
                    if (targetRegionIndex == -1)
                    {
                        MessageBox.Show("No Region found around the Curser. \n\n Aborting..");
                        return;
                    }
                }

                List<VideoList> trackWithSelectedVideos = new List<VideoList>();

                if (vegas.Project.Tracks.Count == 0)
                {
                    MessageBox.Show("No Tracks in Project yet. Aborting...");
                    return;
                }

                if (Global.Debug) { MessageBox.Show("getting trackwithselectedvideos"); }

                // Each VideoList is one candidate source of events; a target track receives the
                // events of exactly one of them, chosen through current_index.
                trackWithSelectedVideos = Global.GetTracksWithVideos();

                if (trackWithSelectedVideos.Count == 0)
                {
                    MessageBox.Show("No Videos to copy selected. Aborting...");
                    return;
                }

                Random random = new Random();
                int current_index = 0;
                int pickedListIndex = 0;

                if (Global.Debug) { MessageBox.Show("Got Timecodes, starting assignment"); }

                // targetNumber counts only tracks that actually receive a copy, because skipped
                // tracks continue before it is incremented; it drives the round-robin pick.
                int targetNumber = 0;
                bool continueOuter = false;

                // Pool of source-list indices still unused in the current random round, for
                // example [0, 1, 2] with three lists.
                List<int> indexList = Enumerable.Range(0, trackWithSelectedVideos.Count).ToList();

                foreach (VideoTrack videoTrack in videoTrackList)
                {
                    // In composite-parent mode compositing parent tracks are skipped. Otherwise a
                    // track is used only if its validTrackGuid CustomData converts to true;
                    // Convert.ToBoolean gives false for null, so tracks without that entry are
                    // skipped.
                    if (compositeParentMode)
                    {
                        continueOuter = videoTrack.IsCompositingParent;
                    }
                    else
                    {
                        continueOuter = !Convert.ToBoolean(videoTrack.CustomData.GetObject(Global.validTrackGuid));
                    }

                    if (continueOuter)
                    {
                        continue;
                    }

                    //indexList holds the indices not yet used in the current round
                    if (allowTrackRepeat)
                    {
                        if (randomizeOrder)
                        {
                            // Drawing without replacement: with three lists the pool may go
                            // [0,1,2] to [0,2] to [0]; the last pick takes 0 and refills the pool,
                            // so each list is used once per round before any repeats.
                            pickedListIndex = random.Next(indexList.Count);
                            current_index = indexList[pickedListIndex];

                            //If there was just 1 left, start over
                            if (indexList.Count == 1)
                            {
                                indexList = Enumerable.Range(0, trackWithSelectedVideos.Count).ToList();
                            }
                            else
                            {
                                indexList.RemoveAt(pickedListIndex);
                            }
                        }
                        else
                        {
                            // Picks with replacement, so the same source list can land on
                            // consecutive tracks and some lists may never be used.
                            current_index = random.Next(trackWithSelectedVideos.Count);
                        }
                    }
                    else
                    {
                        // Round robin: with two source lists and five receiving tracks the picks
                        // are 0, 1, 0, 1, 0.
                        current_index = (targetNumber % trackWithSelectedVideos.Count);
                    }

                    // The inputs are the same for every track, so every target gets the same start
                    // and end.
                    Object[] timeCodes = GetTargetTimecodes(cutMode, targetMarkerIndex, targetRegionIndex);

                    // The two object slots are cast back to Timecode, and the copied events are
                    // trimmed to that span.
                    CopyVideoEvents(videoTrack, trackWithSelectedVideos, current_index, timeCodes[0] as Timecode, timeCodes[1] as Timecode);
                    targetNumber++;
                }
                SelectVideoEvents(startEvents);
            }
            catch (Exception e)
            {
                MessageBox.Show("Catcher caught an Error. \n \nPlease inform me at: support@tool-maker.example \n\n" + e.Message);
            }
        }

        /// <summary>
        /// For each media among the selected video events, the first selected event with that media
        /// is the source, and every other event of that media on the video tracks of the source's
        /// track group takes over its video motion keyframes.
        /// </summary>
        public static void CopyMediaMotion()
        {

            Vegas vegas = Global.Vegas;
            List<VideoEvent> startEvents = Global.GetSelectedVideoEvents();

            // The removal loop at the end drops every selected event with the current media, the
            // source included, so the list shrinks on every pass and the while loop ends.
            while (startEvents.Count != 0)
            {
                VideoEvent event_current;
                Media mediaOfEvent;
                VideoTrack startTrack;

                event_current = startEvents[0];
                startTrack = event_current.Track as VideoTrack;

                mediaOfEvent = event_current.ActiveTake.Media;

                // Only events in the source's track group are updated; a selected event of the
                // same media in another group is dropped from the list with this media and is
                // never used as a source.
                TrackGroup trackGroup = vegas.Project.GetTrackGroupOfTrack(startTrack.Index);

                foreach (Track singleTrack in trackGroup)
                {
                    if (!singleTrack.IsVideo()) { continue; }
                    foreach (VideoEvent singleEvent in singleTrack.Events)
                    {
                        if (singleEvent.ActiveTake.Media == mediaOfEvent && singleEvent != event_current)
                        {
                            // The code relies on Keyframes still holding a first keyframe after
                            // Clear: that one is overwritten from the source's first keyframe, and
                            // each further source keyframe is added at its position and then
                            // filled through the same index.
                            singleEvent.VideoMotion.Keyframes.Clear();

                            CopyVideoMotionKeyframe(singleEvent.VideoMotion.Keyframes[0], event_current.VideoMotion.Keyframes[0]);

                            if (event_current.VideoMotion.Keyframes.Count > 1)
                            {
                                for (int i = 1; i < event_current.VideoMotion.Keyframes.Count; i++)
                                {
                                    singleEvent.VideoMotion.Keyframes.Add(new VideoMotionKeyframe(event_current.VideoMotion.Keyframes[i].Position));

                                    CopyVideoMotionKeyframe(singleEvent.VideoMotion.Keyframes[i], event_current.VideoMotion.Keyframes[i]);
                                }
                            }
                        }
                    }
                }
                // Iterates backwards so RemoveAt does not shift entries still to be checked.
                for (int i = startEvents.Count - 1; i >= 0; i--)
                {
                    if (startEvents[i].ActiveTake.Media == mediaOfEvent)
                    {
                        startEvents.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first remaining selected event, finds its track group and the media of all
        /// selected events in that group, and deletes events on the group's video tracks whose
        /// media is not among them. wantsWholeTrack decides whether whole tracks are pruned or only
        /// events starting with the head event.
        /// </summary>
        public static void KeepOnlySelectedMedia(bool wantsWholeTrack)
        {

            Vegas vegas = Global.Vegas;
            List<VideoEvent> startEvents = Global.GetSelectedVideoEvents();

            while (startEvents.Count != 0)
            {
                VideoEvent event_current;
                Media mediaOfEvent;
                VideoTrack startTrack;

                event_current = startEvents[0];
                startTrack = event_current.Track as VideoTrack;

                mediaOfEvent = event_current.ActiveTake.Media;

                TrackGroup trackGroup = vegas.Project.GetTrackGroupOfTrack(startTrack.Index);

                // The media of every selected event in this group is kept, so with two selected
                // clips in a group, events of either media survive.
                List<VideoEvent> selectedEvents = GetSelectedVideoEvents(trackGroup);
                List<Media> selectedMedia = GetMediaList(selectedEvents);

                foreach (Track singleTrack in trackGroup)
                {
                    if (!singleTrack.IsVideo()) { continue; }
                    // Backwards, because RemoveAt shifts the later events of the track.
                    for (int i = singleTrack.Events.Count - 1; i >= 0; i--)
                    {
                        VideoEvent videoEvent = singleTrack.Events[i] as VideoEvent;
                        bool isNotSelected = !selectedMedia.Contains(videoEvent.ActiveTake.Media);
                        // Example: with wantsWholeTrack false and the head event starting at 10s,
                        // only events starting exactly at 10s can be removed; with it true, every
                        // event on the group's video tracks can.
                        bool isTargetEvent = wantsWholeTrack || (singleTrack.Events[i].Start == event_current.Start);
                        if (isNotSelected && isTargetEvent)
                        {
                            singleTrack.Events.RemoveAt(i);
                        }
                    }
                }

                //Remove records from the List, that do not need to be compared
                for (int i = startEvents.Count - 1; i >= 0; i--)
                {
                    // Drops this group's selected events so the group is handled once; selected
                    // events in other groups stay for later passes.
                    if (selectedEvents.Contains(startEvents[i]))
                    {
                        startEvents.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Copies effects from current_event to every other event on any video track in the project
        /// that uses the same media, limited to events with the same start time unless
        /// wantsWholeTrack is set. copyMode picks which effects are removed first and which are
        /// added.
        /// </summary>
        public static void CopyMediaEffects(VideoEvent current_event, List<string> selectedEffects, List<string> allEffects, CopyMode copyMode, bool wantsWholeTrack)
        {
            Vegas vegas = Global.Vegas;
            List<VideoEvent> startEvents = Global.GetSelectedVideoEvents();

            Media mediaOfEvent;
            // allEffects minus the selected effect IDs; GetEffectBlackList reduces allEffects
            // itself, so the caller's list changes too.
            List<string> blackList = GetEffectBlackList(allEffects, selectedEffects);

            mediaOfEvent = current_event.ActiveTake.Media;

            foreach (Track singleTrack in vegas.Project.Tracks)
            {
                if (!singleTrack.IsVideo()) { continue; }
                foreach (VideoEvent event_video in singleTrack.Events)
                {
                    // isSeeked_Event is also passed on as copyKeyframes, so parameter keyframes
                    // are copied only to events that start at the same time as current_event.
                    bool isSeeked_Event = event_video.Start == current_event.Start;
                    if (event_video.ActiveTake.Media == mediaOfEvent && event_video != current_event && (isSeeked_Event || wantsWholeTrack))
                    {
                        switch (copyMode)
                        {
                            case CopyMode.Add: //ADD
                                // Add keeps every existing effect and appends only plug-ins whose
                                // IDs are in selectedEffects.
                                CopyEffectsFromVideoEvent(current_event, event_video, isSeeked_Event, selectedEffects);
                                break;
                            case CopyMode.Update: // UPDATE
                                // Update removes only the unselected effects and keeps AMT_
                                // presets, then copies the source's unselected effects but no AMT_.
                                RemoveEffectsFromVideoEvent(event_video, blackList, true);
                                CopyEffectsFromVideoEvent(current_event, event_video, isSeeked_Event, false, blackList);
                                break;
                            case CopyMode.Replace: // REPLACE
                                // Replace removes every effect not on the selected list, except
                                // AMT_ presets, before copying the unselected ones.
                                RemoveEffectsFromVideoEvent(event_video, true, selectedEffects);
                                CopyEffectsFromVideoEvent(current_event, event_video, isSeeked_Event, false, blackList);
                                break;
                        }
                    }
                }
            }

            //Remove records from the List, that do not need to be compared
            for (int i = startEvents.Count - 1; i >= 0; i--)
            {
                if (startEvents[i].ActiveTake.Media == mediaOfEvent)
                {
                    startEvents.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Step one of the extended display flow: for each media among the selected events, a
        /// marked temporary track is inserted above the head event's track group, holding a copy of
        /// that event with reset motion and no effects, for the user to position through track
        /// motion.
        /// </summary>
        public static void MakeIntoExtendedDisplay1()
        {
            Vegas vegas = Global.Vegas;
            List<VideoEvent> startEvents = GetSelectedVideoEvents();

            if (startEvents.Count == 0)
            {
                MessageBox.Show("No Events Selected. Aborting...");
                return;
            }

            while (startEvents.Count != 0)
            {
                VideoEvent event_current;
                Media mediaOfEvent;
                VideoTrack startTrack;

                event_current = startEvents[0];
                startTrack = event_current.Track as VideoTrack;

                mediaOfEvent = event_current.ActiveTake.Media;

                TrackGroup trackGroup = vegas.Project.GetTrackGroupOfTrack(startTrack.Index);
                
                //Add Track directly on top, mark it and copy the event to it.
                //After that, reset the video motion of the copied event and clear its effects
                
                int index = vegas.Project.Tracks.IndexOf(trackGroup[0]);

                vegas.Project.Tracks.Add(new VideoTrack(Project.ActiveProject, index, "AMT - Temporary Scaling Track"));
                VideoTrack track = vegas.Project.Tracks[index] as VideoTrack;

                // The extendTrackGuid entry marks the track as temporary: MakeIntoExtendedDisplay2
                // only processes events on tracks that carry it, and FinishExtendedDisplay deletes
                // every track that does.
                track.CustomData.SetObject(Global.extendTrackGuid, true);
                track.CompositeMode = CompositeMode.DestIn;
                
                // The copy keeps the source start time, so step two can match it to the original
                // by media and start.
                VideoEvent duplicateVideoEvent = event_current.Copy(track, event_current.Start) as VideoEvent;

                duplicateVideoEvent.VideoMotion.Keyframes.Clear();

                // As in CopyMediaMotion, a first keyframe is expected to remain after Clear; its
                // bounds are replaced by ResetVideoMotionKeyframe.
                duplicateVideoEvent.VideoMotion.Keyframes[0].Bounds = ResetVideoMotionKeyframe();

                duplicateVideoEvent.Effects.Clear();

                // Removing every event of this media gives one temporary track per media per run,
                // even when that media is selected in several groups.
                for (int i = startEvents.Count - 1; i >= 0; i--)
                {
                    //Remove from Array if track was already prepared in this way to avoid duplicates
                    if (startEvents[i].ActiveTake.Media == mediaOfEvent)
                    {
                        startEvents.RemoveAt(i);
                    }
                }
            }

            System.Windows.Forms.MessageBox.Show("Created temporary scaling tracks. \n\nPlease select them (only), adjust their positioning (TrackMotion).\n\n\n.Then click on Step 2 to proceed.", "Step 1 complete.", MessageBoxButtons.OK);


        }

        /// <summary>
        /// Step two: each selected event on a temporary track serves as a template, and the
        /// same-media events starting with it in its track group get their video motion rebuilt
        /// from its keyframes and both tracks' track motion.
        /// </summary>
        public static void MakeIntoExtendedDisplay2()
        {
            Vegas vegas = Global.Vegas;
            List<VideoEvent> startEvents = GetSelectedVideoEvents();

            while (startEvents.Count != 0)
            {
                VideoEvent event_current;
                Media mediaOfEvent;
                VideoTrack singleTrackVideoTrack;

                event_current = startEvents[0];
                singleTrackVideoTrack = event_current.Track as VideoTrack;

                TrackGroup trackGroup = vegas.Project.GetTrackGroupOfTrack(vegas.Project.Tracks.IndexOf(singleTrackVideoTrack));

                mediaOfEvent = event_current.ActiveTake.Media;

                // Events on tracks without an extendTrackGuid entry are dropped one at a time, so
                // regular events selected together with the temporary ones are not changed.
                if (singleTrackVideoTrack.CustomData.GetObject(Global.extendTrackGuid) == null)
                {
                    startEvents.RemoveAt(0);
                    continue;
                }
                
                //Starting from here loop 1x for scaling, second loop just for removing element from List
                foreach (Track singleTrack in trackGroup)
                {
                    if (!singleTrack.IsVideo()) { continue; }
                    foreach (VideoEvent singleEvent in singleTrack.Events)
                    {
                        // Targets are same-media events in the temporary track's group that start
                        // exactly when the temporary event does, which holds for the original as
                        // long as neither has been moved since step one.
                        if (singleEvent.ActiveTake.Media == mediaOfEvent && singleEvent != event_current && singleEvent.Start == event_current.Start)
                        {                         
                               // Keyframe 0 is rebuilt from the temporary event's first keyframe;
                               // further keyframes are added at matching positions and rebuilt
                               // through the same index.
                               singleEvent.VideoMotion.Keyframes.Clear();

                            //call subroutine that scales clip
                            ScaleVideoForExtendedDisplay(singleEvent, event_current, 0);

                            if (event_current.VideoMotion.Keyframes.Count > 1)
                            {
                                for (int i = 1; i < event_current.VideoMotion.Keyframes.Count; i++)
                                {
                                    singleEvent.VideoMotion.Keyframes.Add(new VideoMotionKeyframe(event_current.VideoMotion.Keyframes[i].Position));

                                    //call subroutine that scales clip
                                    ScaleVideoForExtendedDisplay(singleEvent, event_current, i);
                                }
                            }
                        }
                    }
                }
                for (int i = startEvents.Count - 1; i >= 0; i--)
                {
                    if (startEvents[i].ActiveTake.Media == mediaOfEvent)
                    {
                        startEvents.RemoveAt(i);
                    }
                }
            }
        }
        /// <summary>
        /// Step three: deletes the temporary tracks so that only the rescaled events remain.
        /// </summary>
        public static void FinishExtendedDisplay()
        {
            Project vegasProject = Global.Vegas.Project;
            // Nothing to do if there are no tracks
            if (vegasProject.Tracks.Count == 0)
            {
                return;
            }

            // If not, we remove track that have the extend track guid from back to front
            for (int i = vegasProject.Tracks.Count - 1; i >= 0; i--)
            {
                // Any non-null entry counts, so a track marked with any value under
                // extendTrackGuid is removed.
                if (vegasProject.Tracks[i].CustomData.GetObject(Global.extendTrackGuid) != null)
                {
                    vegasProject.Tracks.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Copies bounds, type, time position, rotation, smoothness and center one at a time;
        /// bounds are set before center, and the target's time position is overwritten too.
        /// </summary>
        public static void CopyVideoMotionKeyframe(VideoMotionKeyframe toKeyframe, VideoMotionKeyframe fromKeyframe)
        {
            toKeyframe.Bounds = fromKeyframe.Bounds;
            toKeyframe.Type = fromKeyframe.Type;
            toKeyframe.Position = fromKeyframe.Position;
            toKeyframe.Rotation = fromKeyframe.Rotation;
            toKeyframe.Smoothness = fromKeyframe.Smoothness;
            toKeyframe.Center = fromKeyframe.Center;
        }

        /// <summary>
        /// Copies each event of the chosen source list that overlaps the span onto the target
        /// track, scales its first keyframe by the track's factor and the media's aspect ratio,
        /// trims it to the span, and then applies the track's effects through
        /// CopyEffectsFromTrackInfo.
        /// </summary>
        public static void CopyVideoEvents(VideoTrack track, List<VideoList> trackWithSelectedVideos, int current_index, Timecode startTimecode, Timecode endTimecode)
        {
            VideoEvent copiedEvent;

            double factor = Convert.ToDouble(track.CustomData.GetObject(factorGuid));
            VideoStream videoStream;
            double aspectRatio;
            VideoMotionVertex scaleVertex;

            foreach (VideoEvent event_single in trackWithSelectedVideos[current_index])
            {
                // Events that lie completely outside the span, or only touch it, are skipped.
                // Events that overlap it are trimmed below.
                if (event_single.End <= startTimecode || event_single.Start >= endTimecode) { continue; }
                videoStream = event_single.ActiveTake.MediaStream as VideoStream;
                // Cast to double first, so 1920 by 1080 gives about 1.78 rather than the integer
                // result 1.
                aspectRatio = (double)videoStream.Width / videoStream.Height;
                scaleVertex = Global.GetScaleVertex(factor, aspectRatio);
                // The copy starts where the source does and is trimmed to the span below.
                copiedEvent = event_single.Copy(track, event_single.Start) as VideoEvent;
   
                copiedEvent.VideoMotion.Keyframes[0].Type = VideoKeyframeType.Smooth;
                copiedEvent.VideoMotion.Keyframes[0].ScaleBy(scaleVertex);

                // If the span begins inside the event, the copy's start moves up to it and its OFX
                // keyframes are shifted by the same delta; when both starts are equal the delta is
                // zero.
                if (startTimecode >= event_single.Start) {
                    copiedEvent.Start = startTimecode;
                    Global.AdjustOFXKeyframesAfterVideoEventStartMovedForwards(copiedEvent, copiedEvent.Start - event_single.Start);
                }
                // Example: a source from 10s to 20s with take offset 2s and a span from 12s to 15s
                // gives a copy from 12s to 15s with offset 2s + 2s = 4s, so the same frames play
                // at the same project times.
                copiedEvent.End = endTimecode > event_single.End ? event_single.End : endTimecode;
                copiedEvent.ActiveTake.Offset = event_single.ActiveTake.Offset + (copiedEvent.Start - event_single.Start);

                // A failure while applying effects is reported for this event, and the loop goes
                // on with the next one.
                try {
                    Global.CopyEffectsFromTrackInfo(copiedEvent);
                }
                catch (Exception e)
                {
                    MessageBox.Show("Catcher caught an Error. \n \nPlease inform me at: support@tool-maker.example \n\n" + e.Message);
                }
            }
        }

        //SECTION TO MODIFY EFFECTS

        public static void CopyEffectsFromVideoEventByPreset(VideoEvent videoEvent, VideoEvent targetVideoEvent)
        {
            // Only the plug-in and its current preset name carry over; parameter values that
            // differ from the named preset are not copied.
            foreach (Effect plugin in videoEvent.Effects)
            {
                PlugInNode node = plugin.PlugIn;
                string selectedPreset = plugin.CurrentPreset.Name;
                Effect targetFx = targetVideoEvent.Effects.AddEffect(node);
                targetFx.Preset = selectedPreset;
            }
        }

        /// <summary>
        /// Every source effect is added to the target in order. OFX effects whose preset name
        /// doesn't start with AMT_ get their parameters through CopyOFXParameterValues, with
        /// copyKeyframes passed on; all other effects, AMT_ presets included, get the source's
        /// preset by name.
        /// </summary>
        public static void CopyEffectsFromVideoEvent(VideoEvent videoEvent, VideoEvent targetVideoEvent, bool copyKeyframes)
        {
            for (int i = 0; i < videoEvent.Effects.Count; i++)
            {
                Effect plugin = videoEvent.Effects[i];
                PlugInNode node = plugin.PlugIn;
                string selectedPreset = plugin.CurrentPreset.Name;
                Effect targetFx = targetVideoEvent.Effects.AddEffect(node);
                if (plugin.IsOFX && !plugin.CurrentPreset.Name.StartsWith("AMT_")) //exclude AMT Presets
                {
                    CopyOFXParameterValues(plugin, targetFx, copyKeyframes);
                }
                else
                {
                    targetFx.Preset = selectedPreset;
                }
            }
        }

        /// <summary>
        /// Called by the Update and Replace modes with the black list as whiteList, so only
        /// plug-ins outside the selected effects are copied; each added effect is then set up by
        /// the same OFX-or-preset rule as the other overloads.
        /// </summary>
        public static void CopyEffectsFromVideoEvent(VideoEvent videoEvent, VideoEvent targetVideoEvent, bool copyKeyframes, bool includeAMTEffects, List<string> whiteList)
        {
            for (int i = 0; i < videoEvent.Effects.Count; i++)
            {
                Effect plugin = videoEvent.Effects[i];
                // When includeAMTEffects is false, AMT_ presets are not added at all. Plug-ins not
                // on whiteList are not added either.
                if (!includeAMTEffects && plugin.CurrentPreset.Name.StartsWith("AMT_")) { continue; }
                if (!whiteList.Contains(plugin.PlugIn.UniqueID)) { continue; }
                PlugInNode node = plugin.PlugIn;
                string selectedPreset = plugin.CurrentPreset.Name;
                Effect targetFx = targetVideoEvent.Effects.AddEffect(node);
                if (plugin.IsOFX && !plugin.CurrentPreset.Name.StartsWith("AMT_")) //exclude AMT Presets
                {
                    CopyOFXParameterValues(plugin, targetFx, copyKeyframes);
                }
                else
                {
                    targetFx.Preset = selectedPreset;
                }
            }
        }

        /// <summary>
        /// Called by the Add mode with selectedEffects. Unlike the five-argument overload it has no
        /// AMT_ filter on adding, so an AMT_ effect of a listed plug-in is added and given its
        /// preset by name.
        /// </summary>
        public static void CopyEffectsFromVideoEvent(VideoEvent videoEvent, VideoEvent targetVideoEvent, bool copyKeyframes, List<string> whiteList)
        {
            for (int i = 0; i < videoEvent.Effects.Count; i++)
            {
                Effect plugin = videoEvent.Effects[i];
                PlugInNode node = plugin.PlugIn;
                if (whiteList.Contains(node.UniqueID)) {
                    string selectedPreset = plugin.CurrentPreset.Name;
                    Effect targetFx = targetVideoEvent.Effects.AddEffect(node);
                    if (plugin.IsOFX && !plugin.CurrentPreset.Name.StartsWith("AMT_")) //exclude AMT Presets
                    {
                        CopyOFXParameterValues(plugin, targetFx, copyKeyframes);
                    }
                    else
                    {
                        targetFx.Preset = selectedPreset;
                    }
                }
            }
        }

        /// <summary>
        /// Walks backwards because RemoveAt shifts later entries; removes effects whose plug-in ID
        /// is on blackList, sparing any whose current preset name starts with AMT_.
        /// </summary>
        public static void RemoveEffectsFromVideoEvent(VideoEvent videoEvent, List<string> blackList, bool keepAMTEffects)
        {
            for (int i = videoEvent.Effects.Count - 1; i >= 0 ; i--)
            {
                Effect plugin = videoEvent.Effects[i];
                PlugInNode node = plugin.PlugIn;
                if (blackList.Contains(node.UniqueID) && !plugin.CurrentPreset.Name.StartsWith("AMT_"))
                {
                    videoEvent.Effects.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// The opposite filter: removes effects whose plug-in ID is not on whiteList, again sparing
        /// AMT_ presets; with an empty whiteList every non-AMT_ effect goes.
        /// </summary>
        public static void RemoveEffectsFromVideoEvent(VideoEvent videoEvent, bool keepAMTEffects, List<string> whiteList)
        {
            for (int i = videoEvent.Effects.Count - 1; i >= 0; i--)
            {
                Effect plugin = videoEvent.Effects[i];
                PlugInNode node = plugin.PlugIn;
                if (!whiteList.Contains(node.UniqueID) && !plugin.CurrentPreset.Name.StartsWith("AMT_")) //exclude AMT Presets
                {
                    videoEvent.Effects.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes every effect whose current preset name does not start with AMT_.
        /// </summary>
        public static void RemoveEffectsFromVideoEvent(VideoEvent videoEvent, bool keepAMTEffects)
        {
            for (int i = videoEvent.Effects.Count - 1; i >= 0; i--)
            {
                Effect plugin = videoEvent.Effects[i];
                if (!plugin.CurrentPreset.Name.StartsWith("AMT_"))
                {
                    videoEvent.Effects.RemoveAt(i);
                }
            }
        }

        //SECTION TO GET EFFECT WHITELISTS

        public static List<string> GetEffectBlackList(List<string> completeList, List<string> whiteList)
        {
            //Removes items from _completeList_ which are on the whitelist
            for (int i = completeList.Count - 1; i >= 0; i--)
            {
                // completeList is changed in place and the same instance is returned; for example
                // [A, B, C] with whiteList [B] becomes [A, C].
                if (whiteList.Contains(completeList[i]))
                {
                    completeList.RemoveAt(i);
                }
            }
            return completeList;
        }

        //SECTION TO CHECK FOR VALID PARENT TRACKS

        public static bool CheckForSelectedEvents(List<VideoTrack> videoTrackList)
        {
            // True if any event on any listed track is selected; an empty track list gives false,
            // and the scan does not stop at the first hit.
            bool abortMission = false;
            foreach (VideoTrack singleTrack in videoTrackList)
            {
                foreach (TrackEvent singleEvent in singleTrack.Events)
                {
                    if (singleEvent.Selected)
                    {
                        abortMission = true;
                    }
                }
            }
            return abortMission;
        }

        //SECTION TO GET TIMECODES

        public static object[] GetTargetTimecodes(CutMode cutMode, int markerIndex, int regionIndex)
        {
            // Returns start and end boxed in a two-slot object array. Marker uses the marker at
            // markerIndex and the next one, Region its position and end, and Selection the loop
            // region, for example a start of 5s and a length of 3s giving 5s to 8s.
            Vegas vegas = Global.Vegas;

            Timecode startTimecode;
            Timecode endTimecode;
            switch (cutMode)
            {
                case CutMode.Marker:
                    startTimecode = vegas.Project.Markers[markerIndex].Position;
                    endTimecode = vegas.Project.Markers[markerIndex + 1].Position;
                    break;
                case CutMode.Region:
                    startTimecode = vegas.Project.Regions[regionIndex].Position;
                    endTimecode = vegas.Project.Regions[regionIndex].End;
                    break;
                case CutMode.Selection:
                    startTimecode = vegas.Transport.LoopRegionStart;
                    endTimecode = vegas.Transport.LoopRegionStart + vegas.Transport.LoopRegionLength;
                    break;
                default:
                    MessageBox.Show("This should not happen. Reached end of CutMode switch in CopyVideoEvents");
                    startTimecode = new Timecode();
                    endTimecode = new Timecode();
                    break;
            }
            object[] timecodes = new object[2];
            timecodes[0] = startTimecode;
            timecodes[1] = endTimecode;
            return timecodes;
        }

        /// <summary>
        /// Chosen by name through parsedValues[3] in Run; decides how GetTargetTimecodes builds the
        /// copy span.
        /// </summary>
        public enum CutMode
        {
            Marker,
            Region,
            Selection
        }
        /// <summary>
        /// Passed to CopyMediaEffects: Add only appends effects, while Update and Replace remove
        /// effects before copying.
        /// </summary>
        public enum CopyMode
        {
            Add,
            Update,
            Replace
        }
        /// <summary>
        /// Rebuilds keyframe index of videoEvent from the matching keyframe of the temporary event
        /// current_event. It resets the bounds, copies timing, moves by the difference between the
        /// two tracks' first track-motion keyframes plus the center offset, scales, then sets
        /// center and rotation.
        /// </summary>
        public static void ScaleVideoForExtendedDisplay(VideoEvent videoEvent, VideoEvent current_event, int index)
        {
            // settings[0] and settings[1] serve as project width and height in the steps below.
            int[] settings = Global.ProjectSettings;
            VideoMotionKeyframe newKeyframe = videoEvent.VideoMotion.Keyframes[index];
            VideoMotionKeyframe currentKeyframe = current_event.VideoMotion.Keyframes[index];

            //First, reset the destination keyframe
            newKeyframe.Bounds = ResetVideoMotionKeyframe();

            //Second, copy the positioning information of the current keyframe
            newKeyframe.Position = currentKeyframe.Position;
            newKeyframe.Type = currentKeyframe.Type;
            newKeyframe.Smoothness = currentKeyframe.Smoothness;

            //Third, we run the examination for trackmotion
            VideoTrack videoEventTrack = videoEvent.Track as VideoTrack;
            VideoTrack currentEventTrack = current_event.Track as VideoTrack;

            //We always take the first keyframe as anchor
            double trackOffsetDeltaX = videoEventTrack.TrackMotion.MotionKeyframes[0].PositionX - currentEventTrack.TrackMotion.MotionKeyframes[0].PositionX;
            double trackOffsetDeltaY = videoEventTrack.TrackMotion.MotionKeyframes[0].PositionY - currentEventTrack.TrackMotion.MotionKeyframes[0].PositionY;
            
            //We calculate the positional movement taking in account the current width/height and the targeted width/height
            //The input is calculated in relation to project width, so we need to account for that first by dividing through it

            trackOffsetDeltaX *= GetWidthOfVideoMotion(currentKeyframe.Bounds) / settings[0];
            trackOffsetDeltaY *= GetHeightOfVideoMotion(currentKeyframe.Bounds) / settings[1];

            double[] targetCenterPointLocation = GetCenterPointOfVideoMotion(currentKeyframe.Bounds);
            // settings[0] / 2 is integer division, for example 1920 gives 960; the added term is
            // how far the temporary keyframe's center sits from the frame center.
            trackOffsetDeltaX += targetCenterPointLocation[0] - (settings[0] / 2);
            trackOffsetDeltaY -= targetCenterPointLocation[1] - (settings[1] / 2);

            // The Y amount is negated, so a positive vertical difference moves the keyframe by a
            // negative vertical amount.
            newKeyframe.MoveBy(new VideoMotionVertex((float)(trackOffsetDeltaX), (float)(-1f * trackOffsetDeltaY)));

            //Fourth, we run the examination for track width/height
            double trackDimFactorX = videoEventTrack.TrackMotion.MotionKeyframes[0].Width / currentEventTrack.TrackMotion.MotionKeyframes[0].Width * GetWidthOfVideoMotion(currentKeyframe.Bounds) / settings[0];
            double trackDimFactorY = videoEventTrack.TrackMotion.MotionKeyframes[0].Height / currentEventTrack.TrackMotion.MotionKeyframes[0].Height * GetHeightOfVideoMotion(currentKeyframe.Bounds) / settings[1];

            //Lastly, get the scaling vertex of the first event on the track
            VideoMotionVertex scalingVertex = GetScaleVertexFromEvent(videoEventTrack.Events[0] as VideoEvent, settings);

            newKeyframe.ScaleBy(new VideoMotionVertex((float)(trackDimFactorX * scalingVertex.X), (float)(trackDimFactorY * scalingVertex.Y)));

            // Set after the move and scale to the center point taken from the temporary keyframe's
            // bounds; the rotation copied from that keyframe is applied last.
            newKeyframe.Center = new VideoMotionVertex((float)targetCenterPointLocation[0], (float)targetCenterPointLocation[1]);

            newKeyframe.RotateBy(currentKeyframe.Rotation);


        }
    }
}
