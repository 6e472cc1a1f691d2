/*
 * Turns a TranscodeJob into an ffmpeg command and runs it. Start launches the encode in the
 * background and reports progress, completion or failure through events, and Stop cancels through
 * the handle captured at start. GetArguments builds the output options around GetVideoFilter.
 * PreviewImageGenerator reuses that filter, so the preview matches the encode. FFmpeg.Run is the
 * shared runner that returns stderr lines for the detectors to parse.
 */
using System.Diagnostics;
using System.Globalization;
using FFMpegCore;
using Tricycle.IO;
using Tricycle.Models;
using Tricycle.Models.Config;
using Tricycle.Models.Jobs;
using Tricycle.Models.Media;

namespace Tricycle.Media
{
    public interface IMediaTranscoder
    {
        /// <summary>
        /// Raised with the progress, from 0 to 1.
        /// </summary>
        event Action<double> StatusChanged;
        event Action Completed;
        event Action<string> Failed;

        void Start(TranscodeJob job);
        void Stop();
    }

    public class MediaTranscoder : IMediaTranscoder
    {
        readonly IConfigManager<FFmpegConfig> _configManager;
        /// <summary>
        /// Cancel handle from the latest Start; it is null until Start runs, so Stop does nothing
        /// before then.
        /// </summary>
        Action _cancel;

        public MediaTranscoder(IConfigManager<FFmpegConfig> configManager)
        {
            _configManager = configManager;
        }

        public event Action<double> StatusChanged;
        public event Action Completed;
        public event Action<string> Failed;

        public void Start(TranscodeJob job)
        {
            // -forced_subs_only goes on the input side. FFMpegCore reports progress from 0 to 100
            // against the source duration, and dividing by 100 gives the 0-to-1 range the event
            // promises.
            var processor = FFMpegArguments
                .FromFileInput(job.SourceInfo.FileName, false, o => o.WithCustomArgument(job.Subtitles?.ForcedOnly == true ? "-forced_subs_only 1" : null))
                .OutputToFile(job.OutputFileName, true, o => o.WithCustomArgument(GetArguments(job, _configManager.Config)))
                .NotifyOnPercentageProgress(p => StatusChanged?.Invoke(p / 100), job.SourceInfo.Duration)
                .CancellableThrough(out _cancel);

            Trace.WriteLine("ffmpeg " + processor.Arguments);
            // Start is not awaited, so it returns at once and the outcome arrives later from a
            // continuation, possibly off the UI thread.
            processor.ProcessAsynchronously().ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // Reports only the last line of the innermost exception's message, trimmed and
                    // with a trailing ')' removed.
                    Failed?.Invoke(t.Exception.GetBaseException().Message.Trim().Split('\n').Last().TrimEnd(')'));
                }
                else
                {
                    Completed?.Invoke();
                }
            });
        }

        public void Stop() => _cancel?.Invoke();

        public static string GetArguments(TranscodeJob job, FFmpegConfig config)
        {
            var video = job.Video;
            var mp4 = job.Format == ContainerFormat.Mp4;
            // Soft subtitles are muxed as a stream here; burned ones go through the video filter
            // instead.
            var subtitles = job.Subtitles?.Soft == true ? job.Subtitles.Source : null;

            // Video comes only from the filter graph's [v] output. The invariant culture keeps a
            // dot in the CRF, so 20.5 prints as "20.5" and 22 as "22". Audio outputs are numbered
            // by position, and each mixdown value is its channel count. So outputs from streams 1
            // and 2 as 5.1 and stereo give -map 0:1 -c:a:0 ... -ac:a:0 6 -map 0:2 -c:a:1 ...
            // -ac:a:1 2. Soft subtitles become mov_text in MP4 and SRT for text in MKV, and bitmap
            // ones in MKV are copied.
            return $"-filter_complex \"{GetVideoFilter(job, config)}[v]\" -map [v] "
                + (video.Format == VideoFormat.Hevc
                    ? $"-c:v libx265 -preset {config.X265Preset}" + (mp4 ? $" -tag:v {config.HevcTag}" : null)
                    : $"-c:v libx264 -preset {config.X264Preset}")
                + $" -crf {video.Quality.ToString("0.##", CultureInfo.InvariantCulture)} -pix_fmt "
                + (video.Hdr ? "yuv420p10le -color_primaries bt2020 -color_trc smpte2084 -colorspace bt2020nc" : "yuv420p")
                + string.Concat(job.Audio.Select((audio, i) => $" -map 0:{audio.Source.Index} -c:a:{i} " +
                    $"{(audio.Format == AudioFormat.Ac3 ? config.Ac3Codec : config.AacCodec)} -ac:a:{i} {(int)audio.Mixdown}"))
                + (subtitles == null ? null : $" -map 0:{subtitles.Index} -c:s " + (mp4 ? "mov_text" : subtitles.IsText ? "srt" : "copy"))
                + (mp4 ? " -f mp4" : " -f matroska");
        }

        // Image subtitles go on before the crop, where they were placed; text ones after the scale.
        public static string GetVideoFilter(TranscodeJob job, FFmpegConfig config)
        {
            var video = job.Video;
            // Only burned-in subtitles matter here; GetArguments maps soft ones.
            var subtitles = job.Subtitles?.Soft == false ? job.Subtitles.Source : null;
            // The subtitles filter's si counts subtitle streams only, so this is the position
            // among them, not the file index. It is -1 when there are none, and then it goes
            // unused.
            var index = job.SourceInfo.Streams.OfType<SubtitleStreamInfo>().ToList().IndexOf(subtitles);
            var input = $"[0:{video.Source.Index}]" + (video.Deinterlace ? $"bwdif={config.DeinterlaceOptions}," : null);
            // Crop prints as w:h:x:y, and scale, denoise, tonemap and text subtitles follow in
            // that order, so text is drawn at output size. Tone mapping goes through linear float
            // RGB and BT.709, then back to limited-range yuv420p.
            var filters = $"crop={video.Crop}"
                + (video.ScaledDimensions is Dimensions size ? $",scale={size.Width}:{size.Height}" : null)
                + (video.Denoise ? ",hqdn3d=" + config.DenoiseOptions : null)
                + (video.Tonemap ? ",zscale=t=linear:npl=100,format=gbrpf32le,zscale=p=bt709," +
                                   $"tonemap={config.TonemapOptions},zscale=t=bt709:m=bt709:r=tv,format=yuv420p" : null)
                + (subtitles?.IsText == true ? $",subtitles=f='{job.SourceInfo.FileName}':si={index}" : null);

            // Bitmap subtitles are overlaid on the full frame before cropping, and null gives the
            // input chain a label. Video 0, subtitle stream 3 and crop 1920:800:0:140 give
            // [0:0]null[i];[i][0:3]overlay,crop=1920:800:0:140.
            return subtitles?.IsText == false ? $"{input}null[i];[i][0:{subtitles.Index}]overlay,{filters}" : input + filters;
        }
    }

    public interface IPreviewImageGenerator
    {
        Task<string> Generate(TranscodeJob job);
    }

    public class PreviewImageGenerator : IPreviewImageGenerator
    {
        readonly IConfigManager<FFmpegConfig> _configManager;

        public PreviewImageGenerator(IConfigManager<FFmpegConfig> configManager)
        {
            _configManager = configManager;
        }

        public async Task<string> Generate(TranscodeJob job)
        {
            // Each call gets a new GUID name in the temp folder, so repeated previews write
            // separate files.
            var fileName = Path.Combine(Path.GetTempPath(), $"tricycle-{Guid.NewGuid()}.png");

            // Seeks to the middle of the source and renders one frame through the encode's filter
            // chain.
            await FFmpeg.Run(FFMpegArguments
                .FromFileInput(job.SourceInfo.FileName, false, o => o.WithStartTime(TimeSpan.FromTicks(job.SourceInfo.Duration.Ticks / 2)))
                .OutputToFile(fileName, true, o => o.WithCustomArgument(
                    $"-filter_complex \"{MediaTranscoder.GetVideoFilter(job, _configManager.Config)}[v]\" -map [v] -frames:v 1")));
            return fileName;
        }
    }

    static class FFmpeg
    {
        public static async Task<IList<string>> Run(FFMpegArgumentProcessor processor)
        {
            var lines = new List<string>();

            Trace.WriteLine("ffmpeg " + processor.Arguments);
            // ffmpeg writes its log, including the cropdetect and idet reports, to stderr. false
            // asks FFMpegCore not to throw on a failed exit, so the captured lines are still
            // returned.
            await processor.NotifyOnStandardError(lines.Add).ProcessAsynchronously(false);
            return lines;
        }
    }
}
