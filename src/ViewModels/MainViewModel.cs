/*
 * Drives the main transcoding screen. Choosing a file inspects it and runs crop and interlace
 * detection. LoadSource then fills the option lists and defaults, and ApplyConfig rebuilds the
 * lists that depend on config. Selections live in ListItem properties; one PropertyChanged handler
 * reacts to their changes by recomputing enabled flags, quality steps and the destination
 * extension. GetTranscodeJob turns the current selections into a TranscodeJob, which ToggleRunning
 * passes to the transcoder, and transcoder events return through OnTranscodeEnded on the main
 * thread. Templates are saved by serializing this view model and applied by re-selecting options
 * by name.
 */
using System.Collections.ObjectModel;
using System.IO.Abstractions;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Tricycle.Globalization;
using Tricycle.IO;
using Tricycle.Media;
using Tricycle.Models;
using Tricycle.Models.Config;
using Tricycle.Models.Jobs;
using Tricycle.Models.Media;
using Tricycle.Models.Templates;
using Tricycle.Utilities;

namespace Tricycle.UI.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Crop options are compared by reference in the change handler and in GetTranscodeJob, so
        /// LoadSource puts these same shared instances into CropOptions.
        /// </summary>
        static readonly ListItem AutomaticCrop = new ListItem("Automatic");
        static readonly ListItem ManualCrop = new ListItem("Manual");

        readonly IFileBrowser _fileBrowser;
        readonly IMediaInspector _mediaInspector;
        readonly IMediaTranscoder _mediaTranscoder;
        readonly ICropDetector _cropDetector;
        readonly IInterlaceDetector _interlaceDetector;
        readonly ITranscodeCalculator _transcodeCalculator;
        readonly IFileSystem _fileSystem;
        readonly IDevice _device;
        readonly IAppManager _appManager;
        readonly IConfigManager<TricycleConfig> _configManager;
        readonly IConfigManager<Dictionary<string, JobTemplate>> _templateManager;
        readonly ILanguageService _languageService;
        /// <summary>
        /// Destination folder used whenever the config's destination mode isn't Fixed.
        /// </summary>
        readonly string _defaultDestinationDirectory;

        /// <summary>
        /// Null until a file with a video stream is loaded; the command predicates and
        /// UpdateEnabled read null as nothing loaded.
        /// </summary>
        MediaInfo _sourceInfo;
        VideoStreamInfo _videoStream;
        /// <summary>
        /// Crop found by detection for the current source; its size is compared with the frame size
        /// to set _hasBars.
        /// </summary>
        CropParameters _detectedCrop;
        /// <summary>
        /// Last job given to the transcoder; OnTranscodeEnded reads its output file name for the
        /// alert and for deleting incomplete output.
        /// </summary>
        TranscodeJob _job;
        /// <summary>
        /// Track list shared by every audio slot of the current source, with the 'None' entry at
        /// index 0.
        /// </summary>
        IList<ListItem> _audioTrackOptions;
        bool _hasBars;
        bool _isInterlaced;
        bool _isRunning;
        /// <summary>
        /// Set when the user asks to stop, so the end handler reports the run as stopped rather
        /// than failed.
        /// </summary>
        bool _isStopping;

        public MainViewModel(IFileBrowser fileBrowser,
                             IMediaInspector mediaInspector,
                             IMediaTranscoder mediaTranscoder,
                             ICropDetector cropDetector,
                             IInterlaceDetector interlaceDetector,
                             ITranscodeCalculator transcodeCalculator,
                             IFileSystem fileSystem,
                             IDevice device,
                             IAppManager appManager,
                             IConfigManager<TricycleConfig> configManager,
                             IConfigManager<Dictionary<string, JobTemplate>> templateManager,
                             ILanguageService languageService,
                             string defaultDestinationDirectory)
        {
            _fileBrowser = fileBrowser;
            _mediaInspector = mediaInspector;
            _mediaTranscoder = mediaTranscoder;
            _cropDetector = cropDetector;
            _interlaceDetector = interlaceDetector;
            _transcodeCalculator = transcodeCalculator;
            _fileSystem = fileSystem;
            _device = device;
            _appManager = appManager;
            _configManager = configManager;
            _templateManager = templateManager;
            _languageService = languageService;
            _defaultDestinationDirectory = defaultDestinationDirectory;

            // The CanExecute predicates read plain fields, so UpdateEnabled must call
            // ChangeCanExecute whenever _sourceInfo or _isRunning changes.
            SourceSelectCommand = new Command(async () => await SelectSource(), () => !_isRunning);
            // A cancelled save dialog returns null, which keeps the current destination.
            DestinationSelectCommand = new Command(async () => DestinationName = await _fileBrowser.BrowseToSave(DestinationName) ?? DestinationName,
                                                   () => _sourceInfo != null && !_isRunning);
            StartCommand = new Command(ToggleRunning, () => _sourceInfo != null);
            PreviewCommand = new Command(() => _appManager.RaiseModalOpened(Modal.Preview), () => _sourceInfo != null && !_isRunning);
            StartImageSource = "Images/start.png";
            // Quality is a slider position from 0 to 1 (QualityMin is 0 and QualityMax is 1);
            // GetTranscodeJob maps it onto the selected format's scale.
            Quality = 0.5;
            QualityStepCount = QualityScale.StepCount;

            // Progress arrives as a fraction; it is marshalled onto the main thread before bound
            // properties change, and P0 shows 0.42 as a whole percentage.
            _mediaTranscoder.StatusChanged += progress =>
                _device.BeginInvokeOnMainThread(() => (Progress, Status) = (progress, $"Transcoding ({progress:P0})"));
            // Completion and failure share one handler, with a null error meaning success.
            _mediaTranscoder.Completed += () => OnTranscodeEnded(null);
            _mediaTranscoder.Failed += OnTranscodeEnded;
            _appManager.TemplateSaved += SaveTemplate;
            _appManager.TemplateApplied += ApplyTemplate;
            PropertyChanged += (sender, args) =>
            {
                switch (args.PropertyName)
                {
                    // Coming back to the page re-applies config-dependent options, but only when a
                    // source is loaded.
                    case nameof(IsPageVisible) when IsPageVisible && _sourceInfo != null:
                        ApplyConfig();
                        break;
                    case nameof(SelectedVideoFormat):
                        // Each video format has its own quality scale, so the step count and HDR
                        // availability are refreshed, and HDR starts checked whenever it is
                        // allowed.
                        QualityStepCount = QualityScale.StepCount;
                        UpdateEnabled();
                        IsHdrChecked = IsHdrEnabled;
                        break;
                    case nameof(SelectedCropOption):
                        IsAutoCropControlVisible = SelectedCropOption == AutomaticCrop;
                        IsManualCropControlVisible = SelectedCropOption == ManualCrop;
                        break;
                    case nameof(SelectedSubtitle):
                        UpdateEnabled();
                        // Forced-only starts checked only when a real subtitle track is chosen and
                        // the config prefers forced subtitles.
                        IsForcedSubtitlesChecked = IsForcedSubtitlesEnabled && Config.PreferForcedSubtitles;
                        break;
                    case nameof(SelectedContainerFormat):
                        UpdateDestinationExtension();
                        break;
                }
            };
        }

        public Command SourceSelectCommand { get; }
        public Command DestinationSelectCommand { get; }
        public Command StartCommand { get; }
        public Command PreviewCommand { get; }

        public bool IsSourceInfoVisible { get => Get<bool>(); set => Set(value); }
        public string SourceName { get => Get<string>(); set => Set(value); }
        public string SourceDuration { get => Get<string>(); set => Set(value); }
        public string SourceSize { get => Get<string>(); set => Set(value); }
        public bool IsSourceHdr { get => Get<bool>(); set => Set(value); }
        public bool IsSpinnerVisible { get => Get<bool>(); set => Set(value); }
        public string Status { get => Get<string>(); set => Set(value); }
        public double Progress { get => Get<double>(); set => Set(value); }
        public string StartImageSource { get => Get<string>(); set => Set(value); }
        public bool IsVideoConfigEnabled { get => Get<bool>(); set => Set(value); }
        public bool IsContainerFormatEnabled { get => Get<bool>(); set => Set(value); }
        public IList<ListItem> VideoFormatOptions { get => Get<IList<ListItem>>(); set => Set(value); }
        public double QualityMin { get; }
        public double QualityMax { get; } = 1;
        public double Quality { get => Get<double>(); set => Set(value); }
        public int QualityStepCount { get => Get<int>(); set => Set(value); }
        public bool IsHdrEnabled { get => Get<bool>(); set => Set(value); }
        public bool IsHdrChecked { get => Get<bool>(); set => Set(value); }
        public IList<ListItem> SizeOptions { get => Get<IList<ListItem>>(); set => Set(value); }
        public ListItem SelectedSize { get => Get<ListItem>(); set => Set(value); }
        public IList<ListItem> CropOptions { get => Get<IList<ListItem>>(); set => Set(value); }
        public bool IsAutoCropControlVisible { get => Get<bool>(); set => Set(value); }
        public bool IsManualCropControlVisible { get => Get<bool>(); set => Set(value); }
        public bool IsAutocropEnabled { get => Get<bool>(); set => Set(value); }
        public bool IsAutocropChecked { get => Get<bool>(); set => Set(value); }
        public IList<ListItem> AspectRatioOptions { get => Get<IList<ListItem>>(); set => Set(value); }
        public ListItem SelectedAspectRatio { get => Get<ListItem>(); set => Set(value); }
        public int CropTop { get => Get<int>(); set => Set(value); }
        public int CropBottom { get => Get<int>(); set => Set(value); }
        public int CropLeft { get => Get<int>(); set => Set(value); }
        public int CropRight { get => Get<int>(); set => Set(value); }
        public bool IsDenoiseChecked { get => Get<bool>(); set => Set(value); }
        public IList<ListItem> SubtitleOptions { get => Get<IList<ListItem>>(); set => Set(value); }
        public bool IsForcedSubtitlesEnabled { get => Get<bool>(); set => Set(value); }
        public bool IsForcedSubtitlesChecked { get => Get<bool>(); set => Set(value); }
        public bool IsAudioOutputsVisible { get => Get<bool>(); set => Set(value); }
        public ObservableCollection<AudioOutputViewModel> AudioOutputs { get => Get<ObservableCollection<AudioOutputViewModel>>(); set => Set(value); }
        public IList<ListItem> ContainerFormatOptions { get => Get<IList<ListItem>>(); set => Set(value); }
        public string DestinationName { get => Get<string>(); set => Set(value); }

        public bool IsPageVisible { get => Get<bool>(); set => Set(value); }
        public ListItem SelectedVideoFormat { get => Get<ListItem>(); set => Set(value); }
        public ListItem SelectedCropOption { get => Get<ListItem>(); set => Set(value); }
        public ListItem SelectedSubtitle { get => Get<ListItem>(); set => Set(value); }
        public ListItem SelectedContainerFormat { get => Get<ListItem>(); set => Set(value); }

        TricycleConfig Config => _configManager.Config;
        /// <summary>
        /// Quality scale of the selected format, or AVC's scale while nothing is selected.
        /// </summary>
        QualityScale QualityScale => Config.QualityScales[(VideoFormat?)SelectedVideoFormat?.Value ?? VideoFormat.Avc];

        /// <summary>
        /// Needs a loaded source, because it dereferences _videoStream and the selected items
        /// without null checks.
        /// </summary>
        public TranscodeJob GetTranscodeJob()
        {
            var dimensions = _videoStream.Dimensions;
            var format = (VideoFormat)SelectedVideoFormat.Value;
            var manual = SelectedCropOption == ManualCrop;
            // Manual crop values are insets from each edge: a 1920-wide frame with CropLeft 10 and
            // CropRight 20 gives a 1890-wide area starting at x=10. Automatic crop uses the
            // detected crop when checked, and the full frame otherwise.
            var bounds = manual
                ? new CropParameters(CropLeft, CropTop, dimensions.Width - CropLeft - CropRight, dimensions.Height - CropTop - CropBottom)
                : IsAutocropChecked ? _detectedCrop : new CropParameters(0, 0, dimensions.Width, dimensions.Height);
            // An aspect ratio is applied only for automatic cropping; 'Same as source' has a null
            // value, so it forces no ratio.
            var crop = _transcodeCalculator.CalculateCropParameters(bounds, manual ? null : SelectedAspectRatio.Value as double?, Config.SizeDivisor);
            var subtitle = SelectedSubtitle.Value as SubtitleStreamInfo;
            // HDR output needs an HDR source, HEVC and the box checked; an HDR source that is not
            // kept as HDR is tonemapped instead.
            var hdr = IsSourceHdr && format == VideoFormat.Hevc && IsHdrChecked;
            var containerFormat = (ContainerFormat)SelectedContainerFormat.Value;

            // Quality maps the slider linearly, so a scale from 10 to 30 at slider 0.5 gives 20.
            // Deinterlacing is on when the config says On, or when it says Auto and interlacing
            // was detected. Scaled dimensions are set only when the chosen size carries a
            // Dimensions value. Audio slots left on 'None' are dropped, which includes the
            // trailing empty slot. Subtitles are soft only when the config prefers soft subtitles
            // and the track is text or the container is MKV.
            return new TranscodeJob
            {
                SourceInfo = _sourceInfo,
                OutputFileName = DestinationName,
                Format = containerFormat,
                Video = new VideoOutputStream
                {
                    Source = _videoStream,
                    Format = format,
                    Quality = QualityScale.Min + (QualityScale.Max - QualityScale.Min) * (decimal)Quality,
                    Hdr = hdr,
                    Tonemap = IsSourceHdr && !hdr,
                    Deinterlace = Config.Deinterlace == SmartSwitchOption.On || (Config.Deinterlace == SmartSwitchOption.Auto && _isInterlaced),
                    Denoise = IsDenoiseChecked,
                    Crop = crop,
                    ScaledDimensions = SelectedSize.Value is Dimensions size
                        ? _transcodeCalculator.CalculateScaledDimensions(crop.Size, size, Config.SizeDivisor)
                        : (Dimensions?)null
                },
                Audio = AudioOutputs.Where(o => o.SelectedTrack.Value != null)
                                    .Select(o => new AudioOutputStream
                                    {
                                        Source = (AudioStreamInfo)o.SelectedTrack.Value,
                                        Format = (AudioFormat)o.SelectedFormat.Value,
                                        Mixdown = (AudioMixdown)o.SelectedMixdown.Value
                                    })
                                    .ToList(),
                Subtitles = subtitle == null ? null : new SubtitleOutputStream
                {
                    Source = subtitle,
                    ForcedOnly = IsForcedSubtitlesChecked,
                    Soft = Config.PreferSoftSubtitles && (subtitle.IsText || containerFormat == ContainerFormat.Mkv)
                }
            };
        }

        async Task SelectSource()
        {
            var fileName = await _fileBrowser.BrowseToOpen();

            if (fileName == null)
            {
                // A cancelled dialog leaves the current source untouched.
                return;
            }

            IsSpinnerVisible = true;
            Status = "Opening source...";

            var info = await _mediaInspector.Inspect(fileName);
            // A null result from inspection counts as having no video, so the view is cleared and
            // an alert is shown.
            var hasVideo = info?.Streams.OfType<VideoStreamInfo>().Any() == true;

            if (hasVideo)
            {
                _detectedCrop = await _cropDetector.Detect(info);
                // Interlace detection runs only in Auto mode; otherwise the flag stays false and
                // GetTranscodeJob decides from the config alone.
                _isInterlaced = Config.Deinterlace == SmartSwitchOption.Auto && await _interlaceDetector.Detect(info);
            }

            LoadSource(hasVideo ? info : null);
            IsSpinnerVisible = false;
            Status = null;

            if (!hasVideo)
            {
                _appManager.Alert("Invalid Source", "The selected file could not be opened as a video.");
            }
        }

        /// <summary>
        /// Resets every source-dependent property from info, or clears them all when info is null.
        /// The previously chosen video format, crop option and container are kept by name when they
        /// are still offered.
        /// </summary>
        void LoadSource(MediaInfo info)
        {
            var loaded = info != null;
            // Also stores the first video stream; the dimensions fall back to the default (zero)
            // size when nothing is loaded.
            var dimensions = (_videoStream = info?.Streams.OfType<VideoStreamInfo>().First())?.Dimensions ?? default;
            var directory = Config.DestinationDirectoryMode == DestinationDirectoryMode.Fixed
                ? Config.DestinationDirectory
                : _defaultDestinationDirectory;

            // Must be assigned before GetTrackOptions, which builds its lists from _sourceInfo.
            _sourceInfo = info;
            // Bars are assumed when the detected picture size differs from the frame; this enables
            // automatic cropping and checks it.
            _hasBars = loaded && !_detectedCrop.Size.Equals(dimensions);
            _audioTrackOptions = GetTrackOptions<AudioStreamInfo>(s => $" ({s.ChannelCount} ch)");
            IsSourceInfoVisible = loaded;
            SourceName = info?.FileName;
            // Formats a duration such as 1:05:09, without padding the hours.
            SourceDuration = info?.Duration.ToString(@"h\:mm\:ss");
            SourceSize = loaded ? FormatSize(_fileSystem.FileInfo.New(info.FileName).Length) : null;
            IsSourceHdr = _videoStream?.IsHdr == true;
            VideoFormatOptions = loaded ? new[] { new ListItem("AVC", VideoFormat.Avc), new ListItem("HEVC", VideoFormat.Hevc) } : null;
            CropOptions = loaded ? new[] { AutomaticCrop, ManualCrop } : null;
            ContainerFormatOptions = loaded ? new[] { new ListItem("MP4", ContainerFormat.Mp4), new ListItem("MKV", ContainerFormat.Mkv) } : null;
            SubtitleOptions = GetTrackOptions<SubtitleStreamInfo>(s => s.IsForced ? " (Forced)" : null);
            AudioOutputs = new ObservableCollection<AudioOutputViewModel>();
            IsAudioOutputsVisible = loaded;
            SelectedVideoFormat = Select(VideoFormatOptions, SelectedVideoFormat?.Name);
            SelectedCropOption = Select(CropOptions, SelectedCropOption?.Name);
            IsAutocropChecked = _hasBars;
            CropTop = CropBottom = CropLeft = CropRight = 0;
            // 'None' comes first, so by default no subtitle is selected.
            SelectedSubtitle = SubtitleOptions?.First();
            // The destination is the source's base name in the chosen folder;
            // UpdateDestinationExtension adds the container's extension afterwards.
            DestinationName = loaded ? Path.Combine(directory, Path.GetFileNameWithoutExtension(info.FileName)) : null;
            SelectedContainerFormat = Select(ContainerFormatOptions, SelectedContainerFormat?.Name);

            if (loaded)
            {
                AddAudioOutput();
                // Index 1 is the first real audio track, and a source without audio falls back to
                // 'None'.
                AudioOutputs[0].SelectedTrack = _audioTrackOptions.ElementAtOrDefault(1) ?? _audioTrackOptions[0];
            }

            // Runs after the selections above, so the container is known when it fixes the
            // destination extension.
            ApplyConfig();
            UpdateEnabled();
        }

        /// <summary>
        /// Rebuilds the size and aspect-ratio lists and the quality steps from the config, keeping
        /// the current choices by name.
        /// </summary>
        void ApplyConfig()
        {
            var dimensions = _videoStream?.Dimensions ?? default;

            // Only presets smaller than the source in width or height are listed: for a 1920x1080
            // source, 1280x720 appears and 3840x2160 doesn't. 'Same as source' has no value, which
            // means no scaling.
            SizeOptions = _videoStream == null ? null : new[] { new ListItem("Same as source") }
                .Concat(Config.SizePresets.Where(p => p.Value.Width < dimensions.Width || p.Value.Height < dimensions.Height)
                                          .Select(p => new ListItem(p.Key, p.Value)))
                .ToList();
            // Each ratio is stored as width over height, so 16 by 9 becomes about 1.778.
            AspectRatioOptions = _videoStream == null ? null : new[] { new ListItem("Same as source") }
                .Concat(Config.AspectRatioPresets.Select(p => new ListItem(p.Key, (double)p.Value.Width / p.Value.Height)))
                .ToList();
            SelectedSize = Select(SizeOptions, SelectedSize?.Name);
            SelectedAspectRatio = Select(AspectRatioOptions, SelectedAspectRatio?.Name);
            QualityStepCount = QualityScale.StepCount;
            UpdateDestinationExtension();
        }

        /// <summary>
        /// Replaces the destination's extension with the config's default extension for the
        /// selected container, and does nothing until both are set.
        /// </summary>
        void UpdateDestinationExtension()
        {
            if (DestinationName != null && SelectedContainerFormat != null)
            {
                DestinationName = Path.ChangeExtension(DestinationName,
                    Config.DefaultFileExtensions[(ContainerFormat)SelectedContainerFormat.Value]);
            }
        }

        /// <summary>
        /// Recomputes every enabled flag from whether a source is loaded and whether a transcode is
        /// running.
        /// </summary>
        void UpdateEnabled()
        {
            var enabled = _sourceInfo != null && !_isRunning;

            IsVideoConfigEnabled = IsContainerFormatEnabled = enabled;
            // HDR is offered only for an HDR source encoded as HEVC.
            IsHdrEnabled = enabled && IsSourceHdr && Equals(SelectedVideoFormat?.Value, VideoFormat.Hevc);
            IsAutocropEnabled = enabled && _hasBars;
            IsForcedSubtitlesEnabled = enabled && SelectedSubtitle?.Value != null;

            foreach (var output in AudioOutputs ?? Enumerable.Empty<AudioOutputViewModel>())
            {
                output.IsEnabled = enabled;
            }

            foreach (var command in new[] { SourceSelectCommand, DestinationSelectCommand, StartCommand, PreviewCommand })
            {
                command.ChangeCanExecute();
            }
        }

        void AddAudioOutput()
        {
            // Adds a slot over the shared track list. Choosing a real track in the last slot
            // appends another one, so an empty slot stays at the end.
            var output = new AudioOutputViewModel(_audioTrackOptions) { IsEnabled = true };

            output.TrackSelected += () =>
            {
                if (output == AudioOutputs.Last() && output.SelectedTrack.Value != null)
                {
                    AddAudioOutput();
                }
            };
            AudioOutputs.Add(output);
        }

        /// <summary>
        /// Builds 'None' followed by one item per stream of type T, numbered from 1 within that
        /// type, such as '1: Unknown AAC (2 ch)' when the language has no known name. A null
        /// detail, as for a non-forced subtitle, adds nothing.
        /// </summary>
        IList<ListItem> GetTrackOptions<T>(Func<T, string> getDetail) where T : StreamInfo => _sourceInfo == null
            ? null
            : new[] { new ListItem("None") }
                .Concat(_sourceInfo.Streams.OfType<T>().Select((s, i) => new ListItem(
                    $"{i + 1}: {_languageService.GetName(s.Language) ?? "Unknown"} {s.FormatName.ToUpperInvariant()}{getDetail(s)}", s)))
                .ToList();

        /// <summary>
        /// Start/stop toggle; stopping only sends the request, and state is reset once the
        /// transcoder reports the end.
        /// </summary>
        void ToggleRunning()
        {
            if (_isRunning)
            {
                _isStopping = true;
                _mediaTranscoder.Stop();
                return;
            }

            // The job is kept so the end handler can still reach its output file name.
            _job = GetTranscodeJob();
            _isRunning = true;
            StartImageSource = "Images/stop.png";
            IsSpinnerVisible = true;
            Progress = 0;
            Status = "Transcoding...";
            UpdateEnabled();
            _mediaTranscoder.Start(_job);
        }

        /// <summary>
        /// Runs on the main thread because it changes bound properties. Success sets full progress
        /// and can show an alert; a stop or failure resets progress, may delete the partial output
        /// and alerts only on failure.
        /// </summary>
        void OnTranscodeEnded(string error) => _device.BeginInvokeOnMainThread(() =>
        {
            // Read before the flags are cleared, because it decides which outcome is reported.
            var stopped = _isStopping;

            _isRunning = _isStopping = false;
            StartImageSource = "Images/start.png";
            IsSpinnerVisible = false;
            UpdateEnabled();

            if (error == null && !stopped)
            {
                Progress = 1;
                Status = "Transcode complete";

                if (Config.AlertOnCompletion)
                {
                    _appManager.Alert("Transcode Complete", $"{_job.OutputFileName} was written.");
                }

                return;
            }

            Progress = 0;
            Status = stopped ? "Transcode stopped" : "Transcode failed";

            if (Config.DeleteIncompleteFiles && _fileSystem.File.Exists(_job.OutputFileName))
            {
                _fileSystem.File.Delete(_job.OutputFileName);
            }

            if (!stopped)
            {
                _appManager.Alert("Transcode Failed", error);
            }
        });

        void SaveTemplate(string name)
        {
            if (_sourceInfo != null)
            {
                // Json.NET serializes the view model, with ListItem properties written as their
                // names, then reads it back as a JobTemplate; the whole template set is saved
                // afterwards.
                _templateManager.Config[name] = JObject.FromObject(this).ToObject<JobTemplate>();
                _templateManager.Save(_templateManager.Config);
            }
        }

        void ApplyTemplate(string name)
        {
            // Ignored when no source is loaded or the name is unknown.
            if (_sourceInfo == null || !_templateManager.Config.TryGetValue(name, out var template))
            {
                return;
            }

            // Formats are selected first because their change handlers recompute flags such as
            // IsHdrEnabled that are used below; names that aren't offered fall back to the first
            // option.
            SelectedContainerFormat = Select(ContainerFormatOptions, template.SelectedContainerFormat);
            SelectedVideoFormat = Select(VideoFormatOptions, template.SelectedVideoFormat);
            Quality = template.Quality;
            // Checkbox values are kept only where the current source allows them.
            IsHdrChecked = template.IsHdrChecked && IsHdrEnabled;
            SelectedSize = Select(SizeOptions, template.SelectedSize);
            SelectedCropOption = Select(CropOptions, template.SelectedCropOption);
            IsAutocropChecked = template.IsAutocropChecked && IsAutocropEnabled;
            SelectedAspectRatio = Select(AspectRatioOptions, template.SelectedAspectRatio);
            (CropTop, CropBottom, CropLeft, CropRight) = (template.CropTop, template.CropBottom, template.CropLeft, template.CropRight);
            IsDenoiseChecked = template.IsDenoiseChecked;
            IsForcedSubtitlesChecked = template.IsForcedSubtitlesChecked && IsForcedSubtitlesEnabled;

            // Zip stops at the shorter list, so extra template entries are ignored and extra slots
            // keep their settings; tracks are not changed.
            foreach (var (output, audio) in AudioOutputs.Zip(template.AudioOutputs, (o, a) => (o, a)))
            {
                output.SelectedFormat = Select(output.FormatOptions, audio.SelectedFormat);
                output.SelectedMixdown = Select(output.MixdownOptions, audio.SelectedMixdown);
            }
        }

        /// <summary>
        /// Returns the option with the given name, else the first option, else null when options is
        /// null. It returns instances from the list itself, which the pickers match by reference.
        /// </summary>
        static ListItem Select(IList<ListItem> options, string name) =>
            options?.FirstOrDefault(o => o.Name == name) ?? options?.FirstOrDefault();

        /// <summary>
        /// Size with at most one decimal: 1536 gives '1.5 KB' and 500 gives '500 B'; the unit is
        /// the power of 1024, capped at TB.
        /// </summary>
        static string FormatSize(long bytes)
        {
            var unit = bytes < 1024 ? 0 : (int)Math.Min(4, Math.Log(bytes, 1024));

            return $"{bytes / Math.Pow(1024, unit):0.#} {"B KB MB GB TB".Split(' ')[unit]}";
        }
    }
}
