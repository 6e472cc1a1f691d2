/*
 * Decides whether a video is interlaced by running ffmpeg's idet filter over its first 100 frames.
 * It reports interlaced when top-field-first plus bottom-field-first frames outnumber progressive
 * ones.
 */
using System.Text.RegularExpressions;
using FFMpegCore;
using Tricycle.Models.Media;

namespace Tricycle.Media
{
    public interface IInterlaceDetector
    {
        Task<bool> Detect(MediaInfo mediaInfo);
    }

    public class InterlaceDetector : IInterlaceDetector
    {
        public async Task<bool> Detect(MediaInfo mediaInfo) => Parse(await FFmpeg.Run(FFMpegArguments
            .FromFileInput(mediaInfo.FileName)
            .OutputToNull(o => o.WithCustomArgument("-vf idet -frames:v 100 -an -sn"))));

        /// <summary>
        /// The last matching line decides. TFF 40, BFF 5 and Progressive 30 give 45 &gt; 30, so
        /// true; no match gives false.
        /// </summary>
        public static bool Parse(IEnumerable<string> lines) => lines
            .Select(l => Regex.Match(l, @"Multi frame detection: TFF:\s*(\d+)\s*BFF:\s*(\d+)\s*Progressive:\s*(\d+)"))
            .Where(m => m.Success)
            .Select(m => int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[2].Value) > int.Parse(m.Groups[3].Value))
            .LastOrDefault();
    }
}
