/*
 * Tests the rules beneath the UI: crop and scale arithmetic in TranscodeCalculator, the parsers
 * that read ffmpeg's cropdetect and idet output, the ffmpeg argument builder, and how the config
 * page writes back edited preset and template rows. Most cases call these directly on hand-built
 * values; the last one drives the app through Fixture.
 */
using Tricycle.IO;
using Tricycle.Media;
using Tricycle.Models;
using Tricycle.Models.Config;
using Tricycle.Models.Jobs;
using Tricycle.Models.Media;
using Tricycle.UI.ViewModels;
using Tricycle.Utilities;
using Xunit;

namespace Tricycle.UI.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// With no ratio, the 1918x1082 bounds shrink to multiples of 8, 1912x1080, centred at x=3,
        /// y=1. A ratio of 2.4 on 1920 width gives 800 rows, centred at y=(1080−800)/2=140. A ratio
        /// of 4:3 on 800 rows gives 1066.7, cut to 1064, centred at x=(1920−1064)/2=428 inside
        /// bounds that start at y=140.
        /// </summary>
        [Theory]
        [InlineData(0, 1918, 1082, null, 3, 1, 1912, 1080)]
        [InlineData(0, 1920, 1080, 2.4, 0, 140, 1920, 800)]
        [InlineData(140, 1920, 800, 4 / 3d, 428, 140, 1064, 800)]
        public void CropIsTheCentredAspectRatioInsideTheBounds(int y, int width, int height, double? aspectRatio, int cropX, int cropY, int cropWidth, int cropHeight) =>
            Assert.Equal(new CropParameters(cropX, cropY, cropWidth, cropHeight),
                         new TranscodeCalculator().CalculateCropParameters(new CropParameters(0, y, width, height), aspectRatio, 8));

        /// <summary>
        /// 1920x800 is limited by width: 800×1280/1920=533.3, which gives 528 as a multiple of 8.
        /// 640x360 already fits and is not enlarged.
        /// </summary>
        [Theory]
        [InlineData(1920, 800, 1280, 528)]
        [InlineData(640, 360, 640, 360)]
        public void ScalingFitsTheTargetWithoutEnlarging(int width, int height, int scaledWidth, int scaledHeight) =>
            Assert.Equal(new Dimensions(scaledWidth, scaledHeight),
                         new TranscodeCalculator().CalculateScaledDimensions(new Dimensions(width, height), new Dimensions(1280, 720), 8));

        [Fact]
        public void DetectorsReadFFmpegsOutput()
        {
            var size = new Dimensions(1920, 1080);
            var idet = "[Parsed_idet_0 @ 0x1] Multi frame detection: TFF: {0} BFF: 0 Progressive: 20 Undetermined: 0";

            // Cropdetect lines merge into bounds covering them all: 800 rows at y=140 and 816 rows
            // at y=132 give y=132 with height 816, and x from 0 to 1920; the line with negative
            // sizes does not change the result.
            Assert.Equal(new CropParameters(0, 132, 1920, 816), CropDetector.Parse(new[] { "crop=1920:800:0:140", "crop=1904:816:8:132", "crop=-1904:-1072:1912:1080" }, size));
            // Output with no crop lines gives the full frame.
            Assert.Equal(new CropParameters(0, 0, 1920, 1080), CropDetector.Parse(new[] { "frame=1" }, size));
            // Against 20 progressive frames, 80 top-field-first frames count as interlaced, and 9
            // do not.
            Assert.True(InterlaceDetector.Parse(new[] { string.Format(idet, 80) }));
            Assert.False(InterlaceDetector.Parse(new[] { string.Format(idet, 9) }));
        }

        [Fact]
        public void ArgumentsFollowTheJob()
        {
            var config = new FFmpegConfig { X265Preset = "slow", HevcTag = "hvc1", Ac3Codec = "ac3", TonemapOptions = "hable" };
            var text = new SubtitleStreamInfo { Index = 3, IsText = true };
            var image = new SubtitleStreamInfo { Index = 4 };
            string Arguments(bool hdr, SubtitleStreamInfo subtitles, bool soft) => MediaTranscoder.GetArguments(new TranscodeJob
            {
                SourceInfo = new MediaInfo { FileName = "in.mkv", Streams = new StreamInfo[] { text, image } },
                Video = new VideoOutputStream
                {
                    Source = new VideoStreamInfo(),
                    Format = VideoFormat.Hevc,
                    Hdr = hdr,
                    Tonemap = !hdr,
                    Crop = new CropParameters(0, 140, 1920, 800),
                    ScaledDimensions = new Dimensions(1280, 528)
                },
                Audio = new[] { new AudioOutputStream { Source = new AudioStreamInfo { Index = 2 }, Format = AudioFormat.Ac3, Mixdown = AudioMixdown.Stereo } },
                Subtitles = new SubtitleOutputStream { Source = subtitles, Soft = soft }
            }, config);

            // The HDR case keeps 10-bit BT.2020 PQ colour tags, encodes the stereo AC-3 output
            // with 2 channels, and keeps the text subtitle as a soft mov_text track.
            Assert.Contains("[0:0]crop=1920:800:0:140,scale=1280:528[v]\" -map [v] -c:v libx265 -preset slow -tag:v hvc1 -crf 0 " +
                            "-pix_fmt yuv420p10le -color_primaries bt2020 -color_trc smpte2084 -colorspace bt2020nc " +
                            "-map 0:2 -c:a:0 ac3 -ac:a:0 2 -map 0:3 -c:s mov_text -f mp4", Arguments(true, text, true));
            // Without HDR the picture is tone-mapped with the configured hable curve to 8-bit
            // BT.709. A text subtitle that is not soft is burned in with the subtitles filter,
            // where si=0 is its position among the subtitle streams.
            Assert.Contains("tonemap=hable,zscale=t=bt709:m=bt709:r=tv,format=yuv420p,subtitles=f='in.mkv':si=0[v]", Arguments(false, text, false));
            Assert.EndsWith("-pix_fmt yuv420p -map 0:2 -c:a:0 ac3 -ac:a:0 2 -f mp4", Arguments(false, text, false));
            // An image subtitle is burned in by overlaying stream 0:4 on the video before the
            // crop.
            Assert.Contains("[0:0]null[i];[i][0:4]overlay,crop=", Arguments(false, image, false));
        }

        [Fact]
        public void PresetAndTemplateRowsAreSavedAsEdited()
        {
            var (app, appManager, _, _) = Fixture.Open(Fixture.Clip);

            // Two templates are saved so that one can be renamed and the other removed.
            appManager.RaiseTemplateSaved("A");
            appManager.RaiseTemplateSaved("B");
            appManager.RaiseModalOpened(Modal.Config);

            var page = app.MainPage.Navigation.ModalStack.Single();
            var config = (ConfigViewModel)page.BindingContext;
            var rows = config.AspectRatioPresets;

            // Row 3 is filled in completely, row 4 gets only a name, and then the first and last
            // rows are removed.
            rows[3].Name = "2.39:1";
            rows[3].Width = "239";
            rows[3].Height = "100";
            rows[4].Name = "incomplete";
            rows[0].RemoveCommand.Execute(null);
            rows.Last().RemoveCommand.Execute(null);
            config.Templates.Single(t => t.Name == "A").NewName = "C";
            config.Templates.Single(t => t.Name == "B").RemoveCommand.Execute(null);
            page.SendBackButtonPressed();

            var templates = File.ReadAllText(Path.Combine(Fixture.Folder, "templates.json"));

            // The page still lists the incomplete row and an empty one, but the saved presets keep
            // only the complete rows.
            Assert.Equal(new[] { "16:9", "4:3", "2.39:1", "incomplete", null }, rows.Select(r => r.Name));
            Assert.Equal(new[] { "16:9", "4:3", "2.39:1" }, AppState.IocContainer.GetInstance<IConfigManager<TricycleConfig>>().Config.AspectRatioPresets.Keys);
            // The templates file must hold the new name C and no longer hold B.
            Assert.True(templates.Contains("\"C\"") && !templates.Contains("\"B\""));
        }
    }
}
