/*
 * Settings objects that JsonConfigManager loads from tricycle.json and ffmpeg.json. TricycleConfig
 * holds app preferences and presets, and QualityScale gives each video format's quality range.
 * FFmpegConfig holds strings that the media classes splice verbatim into ffmpeg command lines.
 */
namespace Tricycle.Models.Config
{
    public class TricycleConfig
    {
        public bool AlertOnCompletion { get; set; }
        public bool DeleteIncompleteFiles { get; set; }
        public bool PreferForcedSubtitles { get; set; }
        public bool PreferSoftSubtitles { get; set; }
        public bool Trace { get; set; }
        public DestinationDirectoryMode DestinationDirectoryMode { get; set; }
        public string DestinationDirectory { get; set; }
        public Dictionary<ContainerFormat, string> DefaultFileExtensions { get; set; }
        public SmartSwitchOption Deinterlace { get; set; }
        public int SizeDivisor { get; set; }
        public Dictionary<VideoFormat, QualityScale> QualityScales { get; set; }
        public Dictionary<string, Dimensions> SizePresets { get; set; }
        public Dictionary<string, Dimensions> AspectRatioPresets { get; set; }
    }

    public class QualityScale
    {
        public decimal Min { get; set; }
        public decimal Max { get; set; }
        public int StepCount { get; set; }
    }

    public class FFmpegConfig
    {
        /// <summary>
        /// Passed to -preset; the settings page offers only the ten standard x264/x265 preset
        /// names.
        /// </summary>
        public string X264Preset { get; set; }
        public string X265Preset { get; set; }
        public string HevcTag { get; set; }
        public string AacCodec { get; set; }
        public string Ac3Codec { get; set; }
        /// <summary>
        /// Appended after "cropdetect=", so it must be valid filter option syntax.
        /// </summary>
        public string CropDetectOptions { get; set; }
        public string DeinterlaceOptions { get; set; }
        public string DenoiseOptions { get; set; }
        public string TonemapOptions { get; set; }
    }
}
