using System;
using System.Linq;
using System.Threading.Tasks;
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
        static readonly string[] ImageSubtitleFormats = { "hdmv_pgs_subtitle", "dvd_subtitle", "dvb_subtitle" };

        public async Task<MediaInfo> Inspect(string fileName)
        {
            IMediaAnalysis analysis;

            try
            {
                analysis = await FFProbe.AnalyseAsync(fileName);
            }
            catch (Exception)
            {
                return null;
            }

            return new MediaInfo
            {
                FileName = fileName,
                FormatName = analysis.Format.FormatName,
                Duration = analysis.Duration,
                Streams = analysis.VideoStreams.Select(s => new VideoStreamInfo
                {
                    Dimensions = new Dimensions(s.Width ?? 0, s.Height ?? 0),
                    IsHdr = s.ColorTransfer == "smpte2084" || s.ColorTransfer == "arib-std-b67"
                }.With(s))
                .Concat(analysis.AudioStreams.Select(s => new AudioStreamInfo { ChannelCount = s.Channels ?? 2 }.With(s)))
                .Concat(analysis.SubtitleStreams.Select(s => new SubtitleStreamInfo
                {
                    IsText = !ImageSubtitleFormats.Contains(s.CodecName),
                    IsForced = s.Disposition?.TryGetValue("forced", out var forced) == true && forced
                }.With(s)))
                .OrderBy(s => s.Index)
                .ToList()
            };
        }
    }

    static class StreamInfoExtensions
    {
        public static StreamInfo With(this StreamInfo info, MediaStream stream)
        {
            info.Index = stream.Index;
            info.FormatName = stream.CodecName;
            info.Language = stream.Language;
            return info;
        }
    }
}
