using System;
using System.IO;
using System.Threading.Tasks;
using FFMpegCore;
using Tricycle.IO;
using Tricycle.Models.Config;
using Tricycle.Models.Jobs;

namespace Tricycle.Media
{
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
            var fileName = Path.Combine(Path.GetTempPath(), $"tricycle-{Guid.NewGuid()}.png");
            var filter = MediaTranscoder.GetVideoFilter(job, _configManager.Config);

            await FFmpeg.Run(FFMpegArguments
                .FromFileInput(job.SourceInfo.FileName, false, o => o.WithStartTime(TimeSpan.FromTicks(job.SourceInfo.Duration.Ticks / 2)))
                .OutputToFile(fileName, true, o => o.WithCustomArgument($"-filter_complex \"{filter}[v]\" -map [v] -frames:v 1")));
            return fileName;
        }
    }
}
