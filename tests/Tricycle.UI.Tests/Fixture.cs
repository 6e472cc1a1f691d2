/*
 * Shared setup for the UI tests. The static constructor, which runs once before any member is
 * first used, makes a temp folder, writes a one-cue subtitle file, has ffmpeg render a two-second
 * clip, and starts the app's services with that folder as the config home. Open builds a fresh
 * App, loads a file through the source command and waits until the spinner hides. Run feeds a
 * dialog answer through the console browser. Parallel tests are turned off because every test
 * shares this state and the console input.
 */
using System.Diagnostics;
using Tricycle.Host;
using Tricycle.UI.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tricycle.UI.Tests
{
    static class Fixture
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "tricycle-tests-" + Guid.NewGuid());
        public static readonly string Clip = Path.Combine(Folder, "clip.mkv");

        static Fixture()
        {
            var browser = new ConsoleBrowser();

            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "subs.srt"), "1\n00:00:00,500 --> 00:00:01,500\nHello\n");
            // The clip is a 1920x800 picture padded to 1080 with 140-pixel bars at top and bottom,
            // plus a stereo tone and a 5.1 tone tagged German, and the subtitles.
            Process.Start("ffmpeg", "-v error -f lavfi -i testsrc2=size=1920x800:duration=2,pad=1920:1080:0:140 " +
                "-f lavfi -i sine=duration=2,aformat=channel_layouts=stereo -f lavfi -i sine=duration=2,aformat=channel_layouts=5.1 " +
                $"-i {Folder}/subs.srt -map 0 -map 1 -map 2 -map 3 -c:v libx264 -preset ultrafast -c:a aac -c:s srt -metadata:s:a:1 language=ger {Clip}").WaitForExit();
            PlatformServices.Init();
            AppBootstrapper.Initialize(browser, browser, Folder);
        }

        public static (App App, AppManager AppManager, MainViewModel ViewModel, List<string> Alerts) Open(string fileName)
        {
            var appManager = new AppManager();
            var app = new App(appManager);
            var viewModel = (MainViewModel)app.MainPage.BindingContext;
            var alerts = new List<string>();

            appManager.AlertRaised += (title, message) => alerts.Add(title);
            Run(viewModel.SourceSelectCommand, fileName);
            WaitFor(() => !viewModel.IsSpinnerVisible);
            return (app, appManager, viewModel, alerts);
        }

        public static void Run(Xamarin.Forms.Command command, string dialogAnswer)
        {
            Console.SetIn(new StringReader(dialogAnswer));
            command.Execute(null);
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms and fails with "timed out" after two minutes.
            for (var deadline = DateTime.Now.AddMinutes(2); !condition(); Thread.Sleep(50))
            {
                Assert.True(DateTime.Now < deadline, "timed out");
            }
        }

        public static ListItem Pick(this IList<ListItem> options, string name) => options.First(o => o.Name == name);
    }
}
