/*
 * Builds the dependency container once at startup and publishes it, with a default output folder,
 * through AppState. Pages resolve services from AppState later, so this must run before any page
 * is created. The three JSON config managers are single shared instances; media services are
 * registered by type. Trace logging to a log file turns on only when the loaded settings ask for
 * it.
 */
using System.Diagnostics;
using System.IO.Abstractions;
using SimpleInjector;
using Tricycle.Globalization;
using Tricycle.IO;
using Tricycle.Media;
using Tricycle.Models;
using Tricycle.Models.Config;
using Tricycle.Models.Templates;
using Tricycle.UI.ViewModels;
using Tricycle.Utilities;

namespace Tricycle.UI
{
    public static class AppBootstrapper
    {
        public static void Initialize(IFileBrowser fileBrowser, IFolderBrowser folderBrowser, string configDirectory)
        {
            var container = new Container();
            var fileSystem = new FileSystem();
            // Kept in a local because its Trace flag is read below.
            var tricycleConfigManager = CreateConfigManager<TricycleConfig>(fileSystem, configDirectory, "tricycle.json");
            var videos = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);

            container.RegisterInstance<IFileSystem>(fileSystem);
            container.RegisterInstance(fileBrowser);
            container.RegisterInstance(folderBrowser);
            container.RegisterInstance(tricycleConfigManager);
            container.RegisterInstance(CreateConfigManager<FFmpegConfig>(fileSystem, configDirectory, "ffmpeg.json"));
            container.RegisterInstance(CreateConfigManager<Dictionary<string, JobTemplate>>(fileSystem, configDirectory, "templates.json"));
            // No lifestyle is given, so Simple Injector's default, transient, applies and each
            // resolve builds a new object.
            container.Register<IMediaInspector, MediaInspector>();
            container.Register<IMediaTranscoder, MediaTranscoder>();
            container.Register<ICropDetector, CropDetector>();
            container.Register<IInterlaceDetector, InterlaceDetector>();
            container.Register<IPreviewImageGenerator, PreviewImageGenerator>();
            container.Register<ITranscodeCalculator, TranscodeCalculator>();
            container.Register<ILanguageService, LanguageService>();
            container.Register<IDevice, DeviceWrapper>();
            container.Register<ConfigViewModel>();

            AppState.IocContainer = container;
            // When the Videos folder is missing, the user profile folder is used instead.
            AppState.DefaultDestinationDirectory = Directory.Exists(videos)
                ? videos
                : Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

            // Read only here, so changing the trace setting takes effect on the next start.
            if (tricycleConfigManager.Config.Trace)
            {
                Trace.Listeners.Add(new TextWriterTraceListener(Path.Combine(configDirectory, "tricycle.log")));
                // Flushes after each write so the log stays complete even if the app exits
                // abruptly.
                Trace.AutoFlush = true;
            }
        }

        /// <summary>
        /// The default path is the Config folder beside the app binaries, and the user path is the
        /// same file name in configDirectory.
        /// </summary>
        static IConfigManager<T> CreateConfigManager<T>(IFileSystem fileSystem, string configDirectory, string fileName) =>
            new JsonConfigManager<T>(fileSystem,
                                     Path.Combine(AppContext.BaseDirectory, "Config", fileName),
                                     Path.Combine(configDirectory, fileName));
    }
}
