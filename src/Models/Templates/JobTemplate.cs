using System.Collections.Generic;

namespace Tricycle.Models.Templates
{
    public class JobTemplate
    {
        public string ContainerFormat { get; set; }
        public string VideoFormat { get; set; }
        public double Quality { get; set; }
        public bool Hdr { get; set; }
        public string Size { get; set; }
        public string CropOption { get; set; }
        public bool RemoveBars { get; set; }
        public string AspectRatio { get; set; }
        public int[] ManualCrop { get; set; }
        public bool Denoise { get; set; }
        public bool ForcedSubtitlesOnly { get; set; }
        public IList<AudioTemplate> AudioOutputs { get; set; }
    }

    public class AudioTemplate
    {
        public string Format { get; set; }
        public string Mixdown { get; set; }
    }
}
