/*
 * What MediaInspector learned from ffprobe about a file. Streams holds the video, audio and
 * subtitle subclasses in that order, each with Index as its stream number for ffmpeg maps.
 */
namespace Tricycle.Models.Media
{
    public class MediaInfo
    {
        public string FileName { get; set; }
        public TimeSpan Duration { get; set; }
        public IList<StreamInfo> Streams { get; set; }
    }

    public class StreamInfo
    {
        public int Index { get; set; }
        public string FormatName { get; set; }
        public string Language { get; set; }
    }

    public class VideoStreamInfo : StreamInfo
    {
        public Dimensions Dimensions { get; set; }
        public bool IsHdr { get; set; }
    }

    public class AudioStreamInfo : StreamInfo
    {
        public int ChannelCount { get; set; }
    }

    public class SubtitleStreamInfo : StreamInfo
    {
        public bool IsText { get; set; }
        public bool IsForced { get; set; }
    }
}
