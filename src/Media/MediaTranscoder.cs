using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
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
            var processor = FFMpegArguments
                .FromFileInput(job.SourceInfo.FileName, false, o =>
                {
                    if (job.Subtitles?.ForcedOnly == true)
                    {
                        o.WithCustomArgument("-forced_subs_only 1");
                    }
                })
                .OutputToFile(job.OutputFileName, true, o => o.WithCustomArgument(GetArguments(job, _configManager.Config)))
                .NotifyOnPercentageProgress(p => StatusChanged?.Invoke(p / 100), job.SourceInfo.Duration)
                .CancellableThrough(out _cancel);

            Trace.WriteLine("ffmpeg " + processor.Arguments);
            processor.ProcessAsynchronously().ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    Failed?.Invoke(t.Exception.GetBaseException().Message);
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
            var args = new List<string> { $"-filter_complex \"{GetVideoFilter(job, config)}[v]\" -map [v]" };

            args.Add(video.Format == VideoFormat.Hevc
                ? $"-c:v libx265 -preset {config.X265Preset}" + (mp4 ? $" -tag:v {config.HevcTag}" : string.Empty)
                : $"-c:v libx264 -preset {config.X264Preset}");
            args.Add("-crf " + video.Quality.ToString("0.##", CultureInfo.InvariantCulture));
            args.Add(video.Hdr
                ? "-pix_fmt yuv420p10le -color_primaries bt2020 -color_trc smpte2084 -colorspace bt2020nc"
                : "-pix_fmt yuv420p");

            for (int i = 0; i < job.Audio.Count; i++)
            {
                var audio = job.Audio[i];
                var codec = audio.Format == AudioFormat.Ac3 ? config.Ac3Codec : config.AacCodec;

                args.Add($"-map 0:{audio.Source.Index} -c:a:{i} {codec} -ac:a:{i} {(int)audio.Mixdown}");
            }

            if (job.Subtitles?.Soft == true)
            {
                var source = job.Subtitles.Source;

                args.Add($"-map 0:{source.Index} -c:s " + (mp4 ? "mov_text" : source.IsText ? "srt" : "copy"));
            }

            args.Add(mp4 ? "-f mp4" : "-f matroska");
            return string.Join(" ", args);
        }

        /// <summary>
        /// The filter graph from the source's video stream: deinterlace, image subtitles, crop, scale,
        /// denoise, tonemap, then text subtitles, so that they are drawn at the output's size.
        /// </summary>
        public static string GetVideoFilter(TranscodeJob job, FFmpegConfig config)
        {
            var video = job.Video;
            var subtitles = job.Subtitles?.Soft == false ? job.Subtitles.Source : null;
            var filters = new List<string> { $"crop={video.Crop}" };

            if (video.ScaledDimensions is Dimensions size)
            {
                filters.Add($"scale={size.Width}:{size.Height}");
            }

            if (video.Denoise)
            {
                filters.Add("hqdn3d=" + config.DenoiseOptions);
            }

            if (video.Tonemap)
            {
                filters.Add("zscale=t=linear:npl=100,format=gbrpf32le,zscale=p=bt709," +
                            $"tonemap={config.TonemapOptions},zscale=t=bt709:m=bt709:r=tv,format=yuv420p");
            }

            if (subtitles?.IsText == true)
            {
                var index = job.SourceInfo.Streams.OfType<SubtitleStreamInfo>().ToList().IndexOf(subtitles);

                filters.Add($"subtitles=f='{job.SourceInfo.FileName}':si={index}");
            }

            var deinterlace = video.Deinterlace ? $"bwdif={config.DeinterlaceOptions}," : string.Empty;

            return subtitles?.IsText == false
                ? $"[0:{video.Source.Index}]{deinterlace}null[i];[i][0:{subtitles.Index}]overlay,{string.Join(",", filters)}"
                : $"[0:{video.Source.Index}]{deinterlace}{string.Join(",", filters)}";
        }
    }
}
