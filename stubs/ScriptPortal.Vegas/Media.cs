// Stand-in for the video editor's scripting API (ScriptPortal.Vegas): media in the project's
// pool, their generators and streams. Written from the calls that the extension makes; no file
// is read and no frame is decoded or generated.
using System.Collections.Generic;
using System.IO;

namespace ScriptPortal.Vegas
{
    public class Media
    {
        readonly List<MediaStream> streams = new List<MediaStream>();

        /// <summary>A media for the file at path, with one video stream of the project's frame.</summary>
        public Media(string path) : this(Project.ActiveProject)
        {
            FilePath = path;
            Title = Path.GetFileName(path);
        }

        Media(Project project)
        {
            streams.Add(new VideoStream(this, project.Video.Width, project.Video.Height));
            project.MediaPool.Add(this);
        }

        /// <summary>Adds a media made by the generator plug-in to the project's pool.</summary>
        public static Media CreateInstance(Project project, PlugInNode generator)
        {
            return new Media(project) { Generator = new MediaGenerator(generator) };
        }

        public string FilePath { get; }

        public MediaGenerator Generator { get; private set; }

        public string TapeName { get; set; }

        public string Title { get; set; }

        public Timecode Length { get; set; } = new Timecode();

        public CustomDataContainer CustomData { get; } = new CustomDataContainer();

        public VideoStream GetVideoStreamByIndex(int index)
        {
            return streams.FindAll(stream => stream is VideoStream)[index] as VideoStream;
        }
    }

    public class MediaGenerator
    {
        internal MediaGenerator(PlugInNode plugIn)
        {
            PlugIn = plugIn;
        }

        public PlugInNode PlugIn { get; }

        public string Preset { get; set; }
    }

    public abstract class MediaStream
    {
        protected MediaStream(Media media)
        {
            Media = media;
        }

        public Media Media { get; }
    }

    public class VideoStream : MediaStream
    {
        internal VideoStream(Media media, int width, int height) : base(media)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }
    }
}
