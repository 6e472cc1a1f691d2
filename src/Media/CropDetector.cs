/*
 * Finds a video's black borders by running ffmpeg's cropdetect filter at three points and merging
 * the results into one crop rectangle. Detect collects the stderr lines from all three runs. Parse
 * is static and works on plain lines, so it turns them into the smallest rectangle that holds
 * every reported crop.
 */
using System.Text.RegularExpressions;
using FFMpegCore;
using Tricycle.IO;
using Tricycle.Models;
using Tricycle.Models.Config;
using Tricycle.Models.Media;

namespace Tricycle.Media
{
    public interface ICropDetector
    {
        Task<CropParameters> Detect(MediaInfo mediaInfo);
    }

    public class CropDetector : ICropDetector
    {
        readonly IConfigManager<FFmpegConfig> _configManager;

        public CropDetector(IConfigManager<FFmpegConfig> configManager)
        {
            _configManager = configManager;
        }

        public async Task<CropParameters> Detect(MediaInfo mediaInfo)
        {
            var lines = new List<string>();

            // Samples a quarter, half and three quarters in, so one dark scene can't decide it.
            for (int i = 1; i <= 3; i++)
            {
                // For a 100-minute file the seeks land at 25, 50 and 75 minutes, and each run
                // reads 10 frames.
                var seek = TimeSpan.FromTicks(mediaInfo.Duration.Ticks * i / 4);

                lines.AddRange(await FFmpeg.Run(FFMpegArguments
                    .FromFileInput(mediaInfo.FileName, false, o => o.WithStartTime(seek))
                    .OutputToNull(o => o.WithCustomArgument($"-vf cropdetect={_configManager.Config.CropDetectOptions} -frames:v 10 -an -sn"))));
            }

            // The first video stream's size serves as the fallback frame.
            return Parse(lines, mediaInfo.Streams.OfType<VideoStreamInfo>().First().Dimensions);
        }

        public static CropParameters Parse(IEnumerable<string> lines, Dimensions dimensions)
        {
            var crops = lines.Select(l => Regex.Match(l, @"crop=(\d+):(\d+):(\d+):(\d+)"))
                             .Where(m => m.Success)
                             .Select(m => m.Groups.Cast<Group>().Skip(1).Select(g => int.Parse(g.Value)).ToArray())
                             .ToList();

            if (crops.Count == 0)
            {
                // No cropdetect lines means no crop: the whole frame at 0,0.
                return new CropParameters(0, 0, dimensions.Width, dimensions.Height);
            }

            // The groups are width, height, x and y. For crops 1920:800:0:140 and 1920:1040:0:20
            // the union is x 0, y 20, width 1920 and height max(940, 1060) - 20 = 1040.
            int x = crops.Min(c => c[2]), y = crops.Min(c => c[3]);

            return new CropParameters(x, y, crops.Max(c => c[2] + c[0]) - x, crops.Max(c => c[3] + c[1]) - y);
        }
    }
}
