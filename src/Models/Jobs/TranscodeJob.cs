/*
 * Everything one encode needs, read by MediaTranscoder and PreviewImageGenerator. Source
 * references come from the inspected MediaInfo, and their Index values become ffmpeg -map stream
 * numbers.
 */
using Tricycle.Models.Media;

namespace Tricycle.Models.Jobs
{
    public class TranscodeJob
    {
        public MediaInfo SourceInfo { get; set; }
        public string OutputFileName { get; set; }
        public ContainerFormat Format { get; set; }
        public VideoOutputStream Video { get; set; }
        public IList<AudioOutputStream> Audio { get; set; }
        /// <summary>
        /// Null means no subtitles.
        /// </summary>
        public SubtitleOutputStream Subtitles { get; set; }
    }

    public class VideoOutputStream
    {
        public VideoStreamInfo Source { get; set; }
        public VideoFormat Format { get; set; }
        public decimal Quality { get; set; }
        public bool Hdr { get; set; }
        public bool Tonemap { get; set; }
        public bool Deinterlace { get; set; }
        public bool Denoise { get; set; }
        public CropParameters Crop { get; set; }
        /// <summary>
        /// Null means no scale filter.
        /// </summary>
        public Dimensions? ScaledDimensions { get; set; }
    }

    public class AudioOutputStream
    {
        public AudioStreamInfo Source { get; set; }
        public AudioFormat Format { get; set; }
        public AudioMixdown Mixdown { get; set; }
    }

    public class SubtitleOutputStream
    {
        public SubtitleStreamInfo Source { get; set; }
        /// <summary>
        /// Adds -forced_subs_only 1 on the input.
        /// </summary>
        public bool ForcedOnly { get; set; }
        /// <summary>
        /// True muxes the subtitle as a stream; false burns it into the video.
        /// </summary>
        public bool Soft { get; set; }
    }
}
