// Stand-in for the video editor's scripting API (ScriptPortal.Vegas): the project held in
// memory with its tracks, track groups, media pool, markers and regions. Written from the calls
// that the extension makes; it keeps the project's state and does no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace ScriptPortal.Vegas
{
    public class Project
    {
        public Project(int width, int height)
        {
            Video = new ProjectVideoProperties { Width = width, Height = height };
            Tracks = new Tracks(this);
        }

        /// <summary>The project of the host made last.</summary>
        public static Project ActiveProject { get; internal set; }

        public ProjectVideoProperties Video { get; }

        public Tracks Tracks { get; }

        public TrackGroups TrackGroups { get; } = new TrackGroups();

        public MediaPool MediaPool { get; } = new MediaPool();

        public Markers Markers { get; } = new Markers();

        public Regions Regions { get; } = new Regions();

        /// <summary>
        /// Groups the selected tracks. Where a selected track already has a group, the others
        /// join that group; otherwise a new group is made.
        /// </summary>
        public TrackGroup GroupSelectedTracks()
        {
            List<Track> selected = Tracks.Where(track => track.Selected).ToList();
            TrackGroup group = selected.Select(track => track.Group).FirstOrDefault(g => g != null);
            if (group == null)
            {
                group = new TrackGroup(this);
                TrackGroups.Add(group);
            }
            foreach (Track track in selected)
            {
                if (track.Group != null && track.Group != group)
                    TrackGroups.Leave(track);
                track.Group = group;
            }
            return group;
        }

        public TrackGroup GetTrackGroupOfTrack(int index)
        {
            return Tracks[index].Group;
        }
    }

    public class ProjectVideoProperties
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    public class Tracks : IEnumerable<Track>
    {
        readonly Project project;
        readonly List<Track> list = new List<Track>();

        internal Tracks(Project project)
        {
            this.project = project;
        }

        public int Count { get { return list.Count; } }

        public Track this[int index] { get { return list[index]; } }

        /// <summary>
        /// Inserts the track at the index it was made with and shifts the rest down. A track
        /// added where a grouped track stands joins that group.
        /// </summary>
        public void Add(Track track)
        {
            int index = Math.Max(0, Math.Min(track.RequestedIndex, list.Count));
            if (index < list.Count && list[index].Group != null)
                track.Group = list[index].Group;
            track.Project = project;
            list.Insert(index, track);
        }

        public int IndexOf(Track track)
        {
            return list.IndexOf(track);
        }

        public void RemoveAt(int index)
        {
            Track track = list[index];
            project.TrackGroups.Leave(track);
            list.RemoveAt(index);
            track.Project = null;
        }

        public IEnumerator<Track> GetEnumerator() { return list.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A named set of tracks, enumerated in project order.</summary>
    public class TrackGroup : IEnumerable<Track>
    {
        readonly Project project;

        internal TrackGroup(Project project)
        {
            this.project = project;
        }

        public string Name { get; set; } = "Track Group";

        public bool Mute { get; set; }

        public bool IsCollapsed { get; private set; }

        public int Count { get { return Members().Count; } }

        public Track this[int index] { get { return Members()[index]; } }

        public bool Contains(Track track)
        {
            return track != null && track.Group == this;
        }

        public void CollapseTrackGroup()
        {
            IsCollapsed = true;
        }

        List<Track> Members()
        {
            return project.Tracks.Where(track => track.Group == this).ToList();
        }

        public IEnumerator<Track> GetEnumerator() { return Members().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TrackGroups : IEnumerable<TrackGroup>
    {
        readonly List<TrackGroup> list = new List<TrackGroup>();

        public int Count { get { return list.Count; } }

        public TrackGroup this[int index] { get { return list[index]; } }

        internal void Add(TrackGroup group)
        {
            list.Add(group);
        }

        /// <summary>Takes the track out of its group; a group left empty is gone.</summary>
        internal void Leave(Track track)
        {
            TrackGroup group = track.Group;
            track.Group = null;
            if (group != null && group.Count == 0)
                list.Remove(group);
        }

        public IEnumerator<TrackGroup> GetEnumerator() { return list.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Marker
    {
        public Marker(Timecode position)
        {
            Position = position;
        }

        public Timecode Position { get; set; }
    }

    /// <summary>Markers or regions kept in position order.</summary>
    public class PositionList<T> : IEnumerable<T> where T : Marker
    {
        readonly List<T> list = new List<T>();

        public int Count { get { return list.Count; } }

        public T this[int index] { get { return list[index]; } }

        public void Add(T item)
        {
            list.InsertInOrder(item, other => other.Position);
        }

        public IEnumerator<T> GetEnumerator() { return list.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Markers : PositionList<Marker>
    {
    }

    public class Region : Marker
    {
        public Region(Timecode position, Timecode length) : base(position)
        {
            Length = length;
        }

        public Timecode Length { get; set; }

        public Timecode End { get { return Position + Length; } }
    }

    public class Regions : PositionList<Region>
    {
    }

    public class MediaPool : IEnumerable<Media>
    {
        readonly List<Media> list = new List<Media>();

        public int Count { get { return list.Count; } }

        internal void Add(Media media)
        {
            list.Add(media);
        }

        public IEnumerator<Media> GetEnumerator() { return list.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Values that the extension stores on tracks and media under its own keys. They are kept
    /// serialized, as in a saved project, so each read gives a copy of its own.
    /// </summary>
    public class CustomDataContainer
    {
        readonly Dictionary<Guid, byte[]> values = new Dictionary<Guid, byte[]>();

        public void SetObject(Guid key, object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                values[key] = stream.ToArray();
            }
        }

        public object GetObject(Guid key)
        {
            if (!values.TryGetValue(key, out byte[] data))
                return null;
            using (MemoryStream stream = new MemoryStream(data))
                return new BinaryFormatter().Deserialize(stream);
        }

        public void DeleteData(Guid key)
        {
            values.Remove(key);
        }
    }
}
