// Stand-in for the video editor's scripting API (ScriptPortal.Vegas): tracks with their events,
// compositing, track motion, glow and envelopes, kept in memory. Written from the calls that the
// extension makes; nothing is drawn or rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ScriptPortal.Vegas
{
    public abstract class Track
    {
        protected Track(int index, string name)
        {
            RequestedIndex = index;
            Name = name;
            Events = new TrackEvents(this);
        }

        internal int RequestedIndex { get; }

        internal Project Project { get; set; }

        internal TrackGroup Group { get; set; }

        /// <summary>The 0-based place in the project, or -1 for a track in no project.</summary>
        public int Index { get { return Project == null ? -1 : Project.Tracks.IndexOf(this); } }

        public int DisplayIndex { get { return Index + 1; } }

        public string Name { get; set; }

        public bool Selected { get; set; }

        public TrackEvents Events { get; }

        public CustomDataContainer CustomData { get; } = new CustomDataContainer();

        public abstract bool IsVideo();
    }

    public enum CompositeMode
    {
        SrcAlpha,
        MultiLayer2D,
        ThreeD,
        DestIn
    }

    public class VideoTrack : Track
    {
        /// <summary>A track to be added at index, with one motion keyframe filling the frame.</summary>
        public VideoTrack(Project project, int index, string name) : base(index, name)
        {
            TrackMotionKeyframe first = new TrackMotionKeyframe(new Timecode());
            if (project != null)
            {
                first.Width = project.Video.Width;
                first.Height = project.Video.Height;
            }
            TrackMotion = new TrackMotion(first);
            ParentTrackMotion = new TrackMotion(new TrackMotionKeyframe(new Timecode()));
        }

        public TrackMotion TrackMotion { get; }

        public TrackMotion ParentTrackMotion { get; }

        public Envelopes Envelopes { get; } = new Envelopes();

        public int CompositeNestingLevel { get; set; }

        public bool IsCompositingChild { get { return CompositeNestingLevel > 0; } }

        /// <summary>True when the next video track below is nested deeper than this one.</summary>
        public bool IsCompositingParent
        {
            get
            {
                if (Project == null)
                    return false;
                VideoTrack next = Project.Tracks.Skip(Index + 1).OfType<VideoTrack>().FirstOrDefault();
                return next != null && next.CompositeNestingLevel > CompositeNestingLevel;
            }
        }

        public CompositeMode CompositeMode { get; set; }

        public CompositeMode ParentCompositeMode { get; set; }

        /// <summary>
        /// applyToChildren is ignored in this stub, which sets the mode on this track alone; Vegas
        /// also applies the mode to the track's compositing children when it is true.
        /// </summary>
        public void SetCompositeMode(CompositeMode mode, bool applyToChildren)
        {
            CompositeMode = mode;
        }

        /// <summary>
        /// applyToChildren is ignored here, as in SetCompositeMode, so only this track's
        /// ParentCompositeMode changes; Vegas also passes the mode on to the child tracks when it
        /// is true.
        /// </summary>
        public void SetParentCompositeMode(CompositeMode mode, bool applyToChildren)
        {
            ParentCompositeMode = mode;
        }

        public override bool IsVideo()
        {
            return true;
        }

        public VideoEvent AddVideoEvent(Timecode start, Timecode length)
        {
            VideoEvent videoEvent = new VideoEvent(start, length);
            Events.Add(videoEvent);
            return videoEvent;
        }
    }

    /// <summary>The events of one track, kept in start order.</summary>
    public class TrackEvents : IEnumerable<TrackEvent>
    {
        readonly Track track;
        readonly List<TrackEvent> list = new List<TrackEvent>();

        internal TrackEvents(Track track)
        {
            this.track = track;
        }

        public int Count { get { return list.Count; } }

        public TrackEvent this[int index] { get { return list[index]; } }

        internal int IndexOf(TrackEvent trackEvent)
        {
            return list.IndexOf(trackEvent);
        }

        internal void Add(TrackEvent trackEvent)
        {
            trackEvent.Track = track;
            list.InsertInOrder(trackEvent, other => other.Start);
        }

        /// <summary>Puts a moved event back in its place in start order.</summary>
        internal void Reorder(TrackEvent trackEvent)
        {
            if (list.Remove(trackEvent))
                Add(trackEvent);
        }

        public void RemoveAt(int index)
        {
            list[index].Track = null;
            list.RemoveAt(index);
        }

        public IEnumerator<TrackEvent> GetEnumerator() { return list.ToList().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public enum VideoKeyframeType
    {
        Linear,
        Fast,
        Slow,
        Smooth,
        Sharp,
        Hold
    }

    public class TrackMotion
    {
        internal TrackMotion(TrackMotionKeyframe first)
        {
            MotionKeyframes = new TrackMotionKeyframes(first);
        }

        public TrackMotionKeyframes MotionKeyframes { get; }

        public List<GlowKeyframe> GlowKeyframes { get; } = new List<GlowKeyframe> { new GlowKeyframe() };

        public bool GlowEnabled { get; set; }

        /// <summary>
        /// Adds a keyframe at time that starts from the values of the keyframe before it, and
        /// returns it; a keyframe already at that time is returned as it is.
        /// </summary>
        public TrackMotionKeyframe InsertMotionKeyframe(Timecode time)
        {
            TrackMotionKeyframe existing = MotionKeyframes.FirstOrDefault(keyframe => keyframe.Position == time);
            if (existing != null)
                return existing;
            TrackMotionKeyframe before = MotionKeyframes.LastOrDefault(keyframe => keyframe.Position < time) ?? MotionKeyframes[0];
            TrackMotionKeyframe inserted = before.CopyAt(time);
            MotionKeyframes.Insert(inserted);
            return inserted;
        }
    }

    /// <summary>Track-motion keyframes in position order.</summary>
    public class TrackMotionKeyframes : IEnumerable<TrackMotionKeyframe>
    {
        readonly List<TrackMotionKeyframe> list = new List<TrackMotionKeyframe>();

        internal TrackMotionKeyframes(TrackMotionKeyframe first)
        {
            list.Add(first);
        }

        public int Count { get { return list.Count; } }

        public TrackMotionKeyframe this[int index] { get { return list[index]; } }

        internal void Insert(TrackMotionKeyframe keyframe)
        {
            list.InsertInOrder(keyframe, other => other.Position);
        }

        public void Remove(TrackMotionKeyframe keyframe)
        {
            list.Remove(keyframe);
        }

        public IEnumerator<TrackMotionKeyframe> GetEnumerator() { return list.ToList().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TrackMotionKeyframe
    {
        internal TrackMotionKeyframe(Timecode position)
        {
            Position = position;
        }

        public Timecode Position { get; set; }

        public VideoKeyframeType Type { get; set; }

        public double Smoothness { get; set; }

        public double PositionX { get; set; }

        public double PositionY { get; set; }

        public double PositionZ { get; set; }

        public double RotationX { get; set; }

        public double RotationY { get; set; }

        public double RotationZ { get; set; }

        public double RotationOffsetX { get; set; }

        public double RotationOffsetY { get; set; }

        public double RotationOffsetZ { get; set; }

        public double OrientationX { get; set; }

        public double OrientationY { get; set; }

        public double OrientationZ { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Depth { get; set; }

        internal TrackMotionKeyframe CopyAt(Timecode position)
        {
            TrackMotionKeyframe copy = (TrackMotionKeyframe)MemberwiseClone();
            copy.Position = position;
            return copy;
        }
    }

    public class GlowKeyframe
    {
        public double Blur { get; set; }

        public double Intensity { get; set; }

        public VideoColor Color { get; set; } = new VideoColor(0, 0, 0, 0);

        public double PositionX { get; set; }

        public double PositionY { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public class VideoColor
    {
        public VideoColor(int r, int g, int b, int a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public int R { get; }

        public int G { get; }

        public int B { get; }

        public int A { get; }
    }

    public enum EnvelopeType
    {
        Composite,
        Fade
    }

    public enum CurveType
    {
        Linear,
        Fast,
        Slow,
        Smooth,
        Sharp,
        None
    }

    public class Envelopes : IEnumerable<Envelope>
    {
        readonly List<Envelope> list = new List<Envelope>();

        public void Add(Envelope envelope)
        {
            list.Add(envelope);
        }

        public bool HasEnvelope(EnvelopeType type)
        {
            return FindByType(type) != null;
        }

        public Envelope FindByType(EnvelopeType type)
        {
            return list.FirstOrDefault(envelope => envelope.Type == type);
        }

        public IEnumerator<Envelope> GetEnumerator() { return list.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Envelope
    {
        public Envelope(EnvelopeType type)
        {
            Type = type;
        }

        public EnvelopeType Type { get; }

        public EnvelopePoints Points { get; } = new EnvelopePoints();
    }

    /// <summary>Envelope points in time order; a point added at a taken time replaces it.</summary>
    public class EnvelopePoints : IEnumerable<EnvelopePoint>
    {
        readonly List<EnvelopePoint> list = new List<EnvelopePoint>();

        public int Count { get { return list.Count; } }

        public EnvelopePoint this[int index] { get { return list[index]; } }

        public void Add(EnvelopePoint point)
        {
            list.RemoveAll(other => other.X == point.X);
            list.InsertInOrder(point, other => other.X);
        }

        public void Remove(EnvelopePoint point)
        {
            list.Remove(point);
        }

        public IEnumerator<EnvelopePoint> GetEnumerator() { return list.ToList().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class EnvelopePoint
    {
        public EnvelopePoint(Timecode x, double y, CurveType curve)
        {
            X = x;
            Y = y;
            Curve = curve;
        }

        public Timecode X { get; set; }

        public double Y { get; set; }

        public CurveType Curve { get; set; }
    }
}
