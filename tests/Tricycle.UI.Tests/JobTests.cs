/*
 * End-to-end tests that drive the app through its view models. Each test opens the generated clip
 * with Fixture.Open, makes choices by option name, runs commands, and checks the view models, the
 * written config files, or the media that ffmpeg produces, read back with FFProbe. Modal pages are
 * reached through the main page's modal stack and closed with the back button, as the host would
 * do.
 */
using FFMpegCore;
using Tricycle.UI.Pages;
using Tricycle.UI.ViewModels;
using Xunit;

namespace Tricycle.UI.Tests
{
    public class JobTests
    {
        [Fact]
        public void AppStartsOnTheMainPageBoundToItsViewModel() =>
            Assert.IsType<MainViewModel>(Assert.IsType<MainPage>(new App(new AppManager()).MainPage).BindingContext);

        [Fact]
        public void OpeningAVideoFillsTheChoices()
        {
            var (_, _, viewModel, alerts) = Fixture.Open(Fixture.Clip);
            var output = viewModel.AudioOutputs[1];

            // The second output is pointed at the German 5.1 track so that its default mixdown can
            // be checked below.
            output.SelectedTrack = output.TrackOptions.Pick("2: German AAC (6 ch)");
            viewModel.SelectedContainerFormat = viewModel.ContainerFormatOptions.Pick("MKV");

            Assert.Equal(("0:00:02", true), (viewModel.SourceDuration, viewModel.IsAutocropChecked));
            Assert.Contains("720p", viewModel.SizeOptions.Select(o => o.Name));
            Assert.Equal("1: Unknown SUBRIP", viewModel.SubtitleOptions[1].Name);
            Assert.Equal(("1: Unknown AAC (2 ch)", "Surround 5.1", 3), (viewModel.AudioOutputs[0].SelectedTrack.Name, output.SelectedMixdown.Name, viewModel.AudioOutputs.Count));
            Assert.EndsWith("clip.mkv", viewModel.DestinationName);

            // Choosing the subtitle file as a source must raise exactly one Invalid Source alert
            // and clear the size options.
            Fixture.Run(viewModel.SourceSelectCommand, Path.Combine(Fixture.Folder, "subs.srt"));
            Fixture.WaitFor(() => alerts.Any());
            Assert.Equal(("Invalid Source", null), (alerts.Single(), viewModel.SizeOptions));
        }

        [Fact]
        public void StartTranscodesToTheDestinationAndReportsFailure()
        {
            var (_, _, viewModel, alerts) = Fixture.Open(Fixture.Clip);
            var output = Path.Combine(Fixture.Folder, "out.mp4");

            // Cropping the bars leaves 1920x800; fitting that into 720p gives 1280x533.3, and 528
            // is the expected multiple of 8 just below it.
            viewModel.SelectedSize = viewModel.SizeOptions.Pick("720p");
            Fixture.Run(viewModel.DestinationSelectCommand, output);
            viewModel.StartCommand.Execute(null);
            Fixture.WaitFor(() => viewModel.Status == "Transcode complete");

            var result = FFProbe.Analyse(output);

            // The audio stays stereo because the first output still uses the two-channel track.
            Assert.Equal((1280, 528, 2), (result.PrimaryVideoStream.Width, result.PrimaryVideoStream.Height, result.PrimaryAudioStream.Channels));

            // A destination in a folder that does not exist makes the transcode fail, which must
            // give a failed status and a Transcode Failed alert.
            Fixture.Run(viewModel.DestinationSelectCommand, Path.Combine(Fixture.Folder, "missing", "out.mp4"));
            viewModel.StartCommand.Execute(null);
            Fixture.WaitFor(() => viewModel.Status == "Transcode failed");
            Assert.Contains("Transcode Failed", alerts);
        }

        [Fact]
        public void ClosingThePreferencesSavesThemAndRebuildsTheMainPage()
        {
            var (app, appManager, viewModel, _) = Fixture.Open(Fixture.Clip);

            appManager.RaiseModalOpened(Modal.Config);

            var page = app.MainPage.Navigation.ModalStack.Single();
            var config = (ConfigViewModel)page.BindingContext;

            config.SizePresets[0].Name = "2160p";
            config.SizePresets[4].Name = "540p";
            config.SizePresets[4].Width = "960";
            config.SizePresets[4].Height = "540";
            config.SelectedX264Preset = config.X264PresetOptions.Pick("veryfast");
            page.SendBackButtonPressed();
            // No host is attached here, so the test raises Appearing on the main page itself, as
            // the host program does after a modal is popped.
            app.MainPage.SendAppearing();

            // The renamed and rewritten size presets must reach the main page and be written to
            // tricycle.json and ffmpeg.json.
            Assert.Contains("540p", viewModel.SizeOptions.Select(o => o.Name));
            Assert.Contains("\"2160p\"", File.ReadAllText(Path.Combine(Fixture.Folder, "tricycle.json")));
            Assert.Contains("veryfast", File.ReadAllText(Path.Combine(Fixture.Folder, "ffmpeg.json")));
        }

        [Fact]
        public void PreviewShowsTheCroppedScaledFrame()
        {
            var (app, _, viewModel, _) = Fixture.Open(Fixture.Clip);

            viewModel.SelectedSize = viewModel.SizeOptions.Pick("720p");
            viewModel.PreviewCommand.Execute(null);

            var page = app.MainPage.Navigation.ModalStack.Single();
            var preview = (PreviewViewModel)page.BindingContext;

            Fixture.WaitFor(() => preview.ImageFileName != null);

            var image = FFProbe.Analyse(preview.ImageFileName).PrimaryVideoStream;

            // The preview frame goes through the same crop and 720p fit as the transcode, so it is
            // 1280x528 as well.
            Assert.Equal((1280, 528), (image.Width, image.Height));
            page.SendBackButtonPressed();
            // Back closes the preview and leaves no modal open.
            Assert.Empty(app.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void TemplatesSaveAndApplyTheChoices()
        {
            var (_, appManager, viewModel, _) = Fixture.Open(Fixture.Clip);
            var output = viewModel.AudioOutputs[1];

            viewModel.SelectedVideoFormat = viewModel.VideoFormatOptions.Pick("HEVC");
            viewModel.SelectedSize = viewModel.SizeOptions.Pick("720p");
            output.SelectedTrack = output.TrackOptions.Pick("2: German AAC (6 ch)");
            output.SelectedFormat = output.FormatOptions.Pick("Dolby Digital");
            appManager.RaiseTemplateSaved("Movie");
            // Every choice is changed after saving, so applying the template has to bring each one
            // back; the mixdown set to Stereo must return to Surround 5.1.
            viewModel.SelectedVideoFormat = viewModel.VideoFormatOptions.Pick("AVC");
            viewModel.SelectedSize = viewModel.SizeOptions.Pick("Same as source");
            output.SelectedFormat = output.FormatOptions.Pick("AAC");
            output.SelectedMixdown = output.MixdownOptions.Pick("Stereo");
            appManager.RaiseTemplateApplied("Movie");

            Assert.Equal(("HEVC", "720p"), (viewModel.SelectedVideoFormat.Name, viewModel.SelectedSize.Name));
            Assert.Equal(("Dolby Digital", "Surround 5.1"), (output.SelectedFormat.Name, output.SelectedMixdown.Name));
        }
    }
}
