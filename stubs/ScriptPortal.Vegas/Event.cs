// Stand-in for the video editor's scripting API (ScriptPortal.Vegas): events on a track, their
// takes, effects and video motion, kept in memory. Written from the calls that the extension
// makes; no picture is ever produced.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ScriptPortal.Vegas
{
    public abstract class TrackEvent
    {
        Timecode start;
        readonly List<Take> takes = new List<Take>();

        protected TrackEvent(Timecode start, Timecode length)
        {
            this.start = start;
            Length = length;
        }

        public Track Track { get; internal set; }

        public int Index { get { return Track == null ? -1 : Track.Events.IndexOf(this); } }

        public bool Selected { get; set; }

        /// <summary>Moves the event; its length stays.</summary>
        public Timecode Start
        {
            get { return start; }
            set
            {
                start = value;
                Track?.Events.Reorder(this);
            }
        }

        public Timecode Length { get; set; }

        /// <summary>Setting the end changes the length.</summary>
        public Timecode End
        {
            get { return Start + Length; }
            set { Length = value - Start; }
        }

        public Take ActiveTake { get; private set; }

        public Take AddTake(MediaStream stream)
        {
            Take take = new Take(stream);
            takes.Add(take);
            ActiveTake = take;
            return take;
        }

        /// <summary>
        /// Sets start and length together; with adjustTakes the active take's offset moves by the
        /// change of start, so the picture stays where it was on the timeline.
        /// </summary>
        public void AdjustStartLength(Timecode start, Timecode length, bool adjustTakes)
        {
            if (adjustTakes && ActiveTake != null)
                ActiveTake.Offset = ActiveTake.Offset + (start - this.start);
            Length = length;
            Start = start;
        }

        /// <summary>Copies the event, with its takes, onto track at start and returns the copy.</summary>
        public TrackEvent Copy(Track track, Timecode start)
        {
            TrackEvent copy = CopyContent(start);
            foreach (Take take in takes)
            {
                Take takeCopy = copy.AddTake(take.MediaStream);
                takeCopy.Name = take.Name;
                takeCopy.Offset = take.Offset;
            }
            if (ActiveTake != null)
                copy.ActiveTake = copy.takes[takes.IndexOf(ActiveTake)];
            track.Events.Add(copy);
            return copy;
        }

        protected abstract TrackEvent CopyContent(Timecode start);
    }

    public class Take
    {
        internal Take(MediaStream stream)
        {
            MediaStream = stream;
        }

        public MediaStream MediaStream { get; }

        public Media Media { get { return MediaStream.Media; } }

        public string Name { get; set; }

        public Timecode Offset { get; set; } = new Timecode();
    }

    public class VideoEvent : TrackEvent
    {
        internal VideoEvent(Timecode start, Timecode length) : base(start, length)
        {
            VideoMotion = new VideoMotion(this);
        }

        public VideoMotion VideoMotion { get; }

        public Effects Effects { get; } = new Effects();

        /// <summary>The frame of the active take's stream, or of the project before any take.</summary>
        internal VideoMotionBounds Frame()
        {
            float width = 0, height = 0;
            if (ActiveTake != null && ActiveTake.MediaStream is VideoStream stream)
            {
                width = stream.Width;
                height = stream.Height;
            }
            else if (Project.ActiveProject != null)
            {
                width = Project.ActiveProject.Video.Width;
                height = Project.ActiveProject.Video.Height;
            }
            return new VideoMotionBounds(new VideoMotionVertex(0, 0), new VideoMotionVertex(width, 0),
                new VideoMotionVertex(width, height), new VideoMotionVertex(0, height));
        }

        protected override TrackEvent CopyContent(Timecode start)
        {
            VideoEvent copy = new VideoEvent(start, Length);
            copy.VideoMotion.CopyFrom(VideoMotion);
            foreach (Effect effect in Effects)
                copy.Effects.Add(effect.Copy());
            return copy;
        }
    }

    public class VideoMotion
    {
        internal VideoMotion(VideoEvent videoEvent)
        {
            Keyframes = new VideoMotionKeyframes(videoEvent);
        }

        public VideoMotionKeyframes Keyframes { get; }

        internal void CopyFrom(VideoMotion other)
        {
            Keyframes.CopyFrom(other.Keyframes);
        }
    }

    /// <summary>Video-motion keyframes in position order; there is always one at the start.</summary>
    public class VideoMotionKeyframes : IEnumerable<VideoMotionKeyframe>
    {
        readonly VideoEvent videoEvent;
        readonly List<VideoMotionKeyframe> list = new List<VideoMotionKeyframe>();

        internal VideoMotionKeyframes(VideoEvent videoEvent)
        {
            this.videoEvent = videoEvent;
            Clear();
        }

        public int Count { get { return list.Count; } }

        public VideoMotionKeyframe this[int index] { get { return list[index]; } }

        public void Add(VideoMotionKeyframe keyframe)
        {
            list.InsertInOrder(keyframe, other => other.Position);
        }

        /// <summary>Leaves one keyframe at the start, reset to the full frame.</summary>
        public void Clear()
        {
            list.Clear();
            VideoMotionKeyframe first = new VideoMotionKeyframe(new Timecode());
            first.Bounds = videoEvent.Frame();
            first.Center = first.BoundsCenter();
            list.Add(first);
        }

        internal void CopyFrom(VideoMotionKeyframes other)
        {
            list.Clear();
            list.AddRange(other.list.Select(keyframe => keyframe.Copy()));
        }

        public IEnumerator<VideoMotionKeyframe> GetEnumerator() { return list.ToList().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class VideoMotionVertex
    {
        public VideoMotionVertex(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }

    public class VideoMotionBounds
    {
        public VideoMotionBounds(VideoMotionVertex topLeft, VideoMotionVertex topRight, VideoMotionVertex bottomRight, VideoMotionVertex bottomLeft)
        {
            TopLeft = topLeft;
            TopRight = topRight;
            BottomRight = bottomRight;
            BottomLeft = bottomLeft;
        }

        public VideoMotionVertex TopLeft { get; set; }

        public VideoMotionVertex TopRight { get; set; }

        public VideoMotionVertex BottomRight { get; set; }

        public VideoMotionVertex BottomLeft { get; set; }
    }

    /// <summary>
    /// A keyframe of an event's video motion: the four corners of the cropped area, its rotation
    /// and the centre it turns about. Bounds and Center are read and written as copies.
    /// </summary>
    public class VideoMotionKeyframe
    {
        float[] corners = new float[8];
        float centerX, centerY;

        public VideoMotionKeyframe(Timecode position)
        {
            Position = position;
        }

        public Timecode Position { get; set; }

        public VideoKeyframeType Type { get; set; }

        public double Smoothness { get; set; }

        public double Rotation { get; set; }

        public VideoMotionVertex TopLeft { get { return Corner(0); } }

        public VideoMotionVertex TopRight { get { return Corner(1); } }

        public VideoMotionVertex BottomRight { get { return Corner(2); } }

        public VideoMotionVertex BottomLeft { get { return Corner(3); } }

        public VideoMotionBounds Bounds
        {
            get { return new VideoMotionBounds(TopLeft, TopRight, BottomRight, BottomLeft); }
            set
            {
                VideoMotionVertex[] vertices = { value.TopLeft, value.TopRight, value.BottomRight, value.BottomLeft };
                for (int i = 0; i < 4; i++)
                {
                    corners[2 * i] = vertices[i].X;
                    corners[2 * i + 1] = vertices[i].Y;
                }
            }
        }

        public VideoMotionVertex Center
        {
            get { return new VideoMotionVertex(centerX, centerY); }
            set
            {
                centerX = value.X;
                centerY = value.Y;
            }
        }

        /// <summary>Scales the bounds about their centre.</summary>
        public void ScaleBy(VideoMotionVertex scale)
        {
            VideoMotionVertex middle = BoundsCenter();
            for (int i = 0; i < 4; i++)
            {
                corners[2 * i] = middle.X + (corners[2 * i] - middle.X) * scale.X;
                corners[2 * i + 1] = middle.Y + (corners[2 * i + 1] - middle.Y) * scale.Y;
            }
        }

        public void MoveBy(VideoMotionVertex offset)
        {
            for (int i = 0; i < 4; i++)
            {
                corners[2 * i] += offset.X;
                corners[2 * i + 1] += offset.Y;
            }
        }

        /// <summary>Turns the bounds about Center by angle radians.</summary>
        public void RotateBy(double angle)
        {
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            for (int i = 0; i < 4; i++)
            {
                double x = corners[2 * i] - centerX, y = corners[2 * i + 1] - centerY;
                corners[2 * i] = (float)(centerX + x * cos - y * sin);
                corners[2 * i + 1] = (float)(centerY + x * sin + y * cos);
            }
            Rotation += angle;
        }

        internal VideoMotionVertex BoundsCenter()
        {
            return new VideoMotionVertex((corners[0] + corners[2] + corners[4] + corners[6]) / 4,
                (corners[1] + corners[3] + corners[5] + corners[7]) / 4);
        }

        internal VideoMotionKeyframe Copy()
        {
            VideoMotionKeyframe copy = (VideoMotionKeyframe)MemberwiseClone();
            copy.corners = (float[])corners.Clone();
            return copy;
        }

        VideoMotionVertex Corner(int i)
        {
            return new VideoMotionVertex(corners[2 * i], corners[2 * i + 1]);
        }
    }
}
