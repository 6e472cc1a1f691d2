/*
 * Runs ffprobe on a file and copies the results into MediaInfo, listing video, then audio, then
 * subtitle streams. Any exception from the probe becomes a null result, so callers check for null
 * rather than catching.
 */
using FFMpegCore;
using Tricycle.Models;
using Tricycle.Models.Media;

namespace Tricycle.Media
{
    public interface IMediaInspector
    {
        /// <summary>
        /// Returns null when ffprobe can't read the file.
        /// </summary>
        Task<MediaInfo> Inspect(string fileName);
    }

    public class MediaInspector : IMediaInspector
    {
        /// <summary>
        /// Codec names of bitmap subtitles; any other subtitle codec counts as text.
        /// </summary>
        static readonly string[] ImageSubtitleFormats = { "hdmv_pgs_subtitle", "dvd_subtitle", "dvb_subtitle" };

        public async Task<MediaInfo> Inspect(string fileName)
        {
            IMediaAnalysis analysis;

            try
            {
                analysis = await FFProbe.AnalyseAsync(fileName);
            }
            catch
            {
                return null;
            }

            // A missing size becomes 0 and a missing channel count becomes 2. PQ (smpte2084) and
            // HLG (arib-std-b67) transfers mark a video as HDR. A subtitle is forced only when its
            // disposition has a forced entry that is true.
            return new MediaInfo
            {
                FileName = fileName,
                Duration = analysis.Duration,
                Streams = analysis.VideoStreams.Select(s => With(s, new VideoStreamInfo
                {
                    Dimensions = new Dimensions(s.Width ?? 0, s.Height ?? 0),
                    IsHdr = s.ColorTransfer == "smpte2084" || s.ColorTransfer == "arib-std-b67"
                }))
                .Concat(analysis.AudioStreams.Select(s => With(s, new AudioStreamInfo { ChannelCount = s.Channels ?? 2 })))
                .Concat(analysis.SubtitleStreams.Select(s => With(s, new SubtitleStreamInfo
                {
                    IsText = !ImageSubtitleFormats.Contains(s.CodecName),
                    IsForced = s.Disposition?.TryGetValue("forced", out var forced) == true && forced
                })))
                .ToList()
            };
        }

        static StreamInfo With(MediaStream stream, StreamInfo info)
        {
            // Index keeps ffprobe's stream number in the file, which transcoding uses as -map
            // 0:Index.
            info.Index = stream.Index;
            info.FormatName = stream.CodecName;
            info.Language = stream.Language;
            return info;
        }
    }
}
