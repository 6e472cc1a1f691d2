using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using FFMpegCore;

namespace Tricycle.Media
{
    static class FFmpeg
    {
        public static async Task<IList<string>> Run(FFMpegArgumentProcessor processor)
        {
            var lines = new List<string>();

            Trace.WriteLine("ffmpeg " + processor.Arguments);
            await processor.NotifyOnStandardError(lines.Add).ProcessAsynchronously(false);
            return lines;
        }
    }
}
