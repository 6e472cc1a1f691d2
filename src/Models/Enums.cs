/*
 * Option sets for jobs and settings. AudioMixdown values are channel counts, passed straight to
 * ffmpeg's -ac and compared with a track's channel count.
 */
namespace Tricycle.Models
{
    public enum ContainerFormat
    {
        Mp4,
        Mkv
    }

    public enum VideoFormat
    {
        Avc,
        Hevc
    }

    public enum AudioFormat
    {
        Aac,
        Ac3
    }

    public enum AudioMixdown
    {
        Mono = 1,
        Stereo = 2,
        Surround5dot1 = 6
    }

    public enum DestinationDirectoryMode
    {
        Auto,
        Fixed
    }

    public enum SmartSwitchOption
    {
        Auto,
        On,
        Off
    }
}
