namespace Tricycle.Models.Config
{
    public class FFmpegConfig
    {
        public string X264Preset { get; set; }
        public string X265Preset { get; set; }
        public string HevcTag { get; set; }
        public string AacCodec { get; set; }
        public string Ac3Codec { get; set; }
        public string CropDetectOptions { get; set; }
        public string DeinterlaceOptions { get; set; }
        public string DenoiseOptions { get; set; }
        public string TonemapOptions { get; set; }
    }
}
