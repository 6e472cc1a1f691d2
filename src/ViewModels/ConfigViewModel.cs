/*
 * Backs the settings modal with the app settings, ffmpeg settings and saved templates. Most
 * properties read and write straight through to the Config objects the managers already hold, so
 * edits change those shared objects at once. Nothing reaches disk until Save. Presets and
 * templates are edited as row collections and turned back into dictionaries by Save.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Tricycle.IO;
using Tricycle.Models;
using Tricycle.Models.Config;
using Tricycle.Models.Templates;

namespace Tricycle.UI.ViewModels
{
    public class ConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// The x264 and x265 speed preset names, used as both name and value.
        /// </summary>
        static readonly string[] Presets = "ultrafast superfast veryfast faster fast medium slow slower veryslow placebo".Split(' ');

        readonly IConfigManager<TricycleConfig> _tricycleConfigManager;
        readonly IConfigManager<FFmpegConfig> _ffmpegConfigManager;
        readonly IConfigManager<Dictionary<string, JobTemplate>> _templateManager;
        readonly TricycleConfig _config;
        readonly FFmpegConfig _ffmpegConfig;

        public ConfigViewModel(IConfigManager<TricycleConfig> tricycleConfigManager,
                               IConfigManager<FFmpegConfig> ffmpegConfigManager,
                               IConfigManager<Dictionary<string, JobTemplate>> templateManager,
                               IFolderBrowser folderBrowser)
        {
            _tricycleConfigManager = tricycleConfigManager;
            _ffmpegConfigManager = ffmpegConfigManager;
            _templateManager = templateManager;
            // References to the managers' live Config objects, not copies.
            _config = tricycleConfigManager.Config;
            _ffmpegConfig = ffmpegConfigManager.Config;

            // A cancelled browse returns null, so the current folder is kept.
            DestinationBrowseCommand = new Command(async () => DestinationDirectory = await folderBrowser.Browse(DestinationDirectory) ?? DestinationDirectory);
            DestinationDirectoryModeOptions = GetOptions<DestinationDirectoryMode>();
            DeinterlaceSwitchOptions = GetOptions<SmartSwitchOption>();
            // Both preset pickers share one list instance.
            X264PresetOptions = X265PresetOptions = Presets.Select(p => new ListItem(p, p)).ToList();
            SizePresets = GetPresets(_config.SizePresets);
            AspectRatioPresets = GetPresets(_config.AspectRatioPresets);
            // Each row gets a callback that removes it from this collection, which drops that
            // template on Save.
            Templates = new ObservableCollection<TemplateViewModel>(
                templateManager.Config.Keys.Select(name => new TemplateViewModel(name, t => Templates.Remove(t))));
        }

        public bool AlertOnCompletion { get => _config.AlertOnCompletion; set => _config.AlertOnCompletion = value; }
        public bool DeleteIncompleteFiles { get => _config.DeleteIncompleteFiles; set => _config.DeleteIncompleteFiles = value; }
        public bool PreferForcedSubtitles { get => _config.PreferForcedSubtitles; set => _config.PreferForcedSubtitles = value; }
        public bool PreferSoftSubtitles { get => _config.PreferSoftSubtitles; set => _config.PreferSoftSubtitles = value; }
        public bool IsTraceLoggingEnabled { get => _config.Trace; set => _config.Trace = value; }
        public int SizeDivisor { get => _config.SizeDivisor; set => _config.SizeDivisor = value; }
        /// <summary>
        /// The quality scales and file extensions index dictionaries, so the loaded config must
        /// have an entry for every format.
        /// </summary>
        public QualityScale AvcQualityScale => _config.QualityScales[VideoFormat.Avc];
        public QualityScale HevcQualityScale => _config.QualityScales[VideoFormat.Hevc];
        public string Mp4FileExtension { get => _config.DefaultFileExtensions[ContainerFormat.Mp4]; set => _config.DefaultFileExtensions[ContainerFormat.Mp4] = value; }
        public string MkvFileExtension { get => _config.DefaultFileExtensions[ContainerFormat.Mkv]; set => _config.DefaultFileExtensions[ContainerFormat.Mkv] = value; }
        public IList<ListItem> DestinationDirectoryModeOptions { get; }
        /// <summary>
        /// Find matches the enum value with Equals on the boxed value, and the setter stores the
        /// chosen item's value back as the enum.
        /// </summary>
        public ListItem SelectedDestinationDirectoryMode { get => Find(DestinationDirectoryModeOptions, _config.DestinationDirectoryMode); set => _config.DestinationDirectoryMode = (DestinationDirectoryMode)value.Value; }

        public string DestinationDirectory
        {
            get => _config.DestinationDirectory;
            set
            {
                _config.DestinationDirectory = value;
                // The browse command sets this from code, and raising PropertyChanged lets the
                // bound field show the new folder.
                RaisePropertyChanged();
            }
        }

        public Command DestinationBrowseCommand { get; }
        public ObservableCollection<TemplateViewModel> Templates { get; }
        public IList<ListItem> DeinterlaceSwitchOptions { get; }
        public ListItem SelectedDeinterlaceSwitchOption { get => Find(DeinterlaceSwitchOptions, _config.Deinterlace); set => _config.Deinterlace = (SmartSwitchOption)value.Value; }
        public ObservableCollection<PresetViewModel> SizePresets { get; }
        public ObservableCollection<PresetViewModel> AspectRatioPresets { get; }
        public IList<ListItem> X264PresetOptions { get; }
        public IList<ListItem> X265PresetOptions { get; }
        /// <summary>
        /// Presets are stored by name, so a name not in the list leaves the picker with no
        /// selection.
        /// </summary>
        public ListItem SelectedX264Preset { get => Find(X264PresetOptions, _ffmpegConfig.X264Preset); set => _ffmpegConfig.X264Preset = value.Name; }
        public ListItem SelectedX265Preset { get => Find(X265PresetOptions, _ffmpegConfig.X265Preset); set => _ffmpegConfig.X265Preset = value.Name; }
        public string HevcTag { get => _ffmpegConfig.HevcTag; set => _ffmpegConfig.HevcTag = value; }
        public string AacCodec { get => _ffmpegConfig.AacCodec; set => _ffmpegConfig.AacCodec = value; }
        public string Ac3Codec { get => _ffmpegConfig.Ac3Codec; set => _ffmpegConfig.Ac3Codec = value; }
        public string CropDetectOptions { get => _ffmpegConfig.CropDetectOptions; set => _ffmpegConfig.CropDetectOptions = value; }
        public string DeinterlaceOptions { get => _ffmpegConfig.DeinterlaceOptions; set => _ffmpegConfig.DeinterlaceOptions = value; }
        public string DenoiseOptions { get => _ffmpegConfig.DenoiseOptions; set => _ffmpegConfig.DenoiseOptions = value; }
        public string TonemapOptions { get => _ffmpegConfig.TonemapOptions; set => _ffmpegConfig.TonemapOptions = value; }

        public void Save()
        {
            // Rows are matched to templates by their original Name in the dictionary as loaded.
            var templates = _templateManager.Config;

            // Preset rows go back into the config before it is written.
            _config.SizePresets = ToDictionary(SizePresets);
            _config.AspectRatioPresets = ToDictionary(AspectRatioPresets);
            _tricycleConfigManager.Save(_config);
            _ffmpegConfigManager.Save(_ffmpegConfig);
            // Rows with a blank new name are dropped. The rest are keyed by their trimmed new name
            // and keep the settings stored under their original name, so a row for Movie renamed "
            // Film " saves Movie's template as Film. Two rows that trim to the same name make
            // ToDictionary throw.
            _templateManager.Save(Templates.Where(t => !string.IsNullOrWhiteSpace(t.NewName))
                                           .ToDictionary(t => t.NewName.Trim(), t => templates[t.Name]));
        }

        /// <summary>
        /// Builds one item per enum member, named by ToString, such as Auto, On and Off.
        /// </summary>
        static IList<ListItem> GetOptions<T>() => Enum.GetValues(typeof(T)).Cast<object>().Select(v => new ListItem(v.ToString(), v)).ToList();

        static ListItem Find(IList<ListItem> options, object value) => options.FirstOrDefault(o => Equals(o.Value, value));

        static ObservableCollection<PresetViewModel> GetPresets(Dictionary<string, Dimensions> presets)
        {
            var rows = new ObservableCollection<PresetViewModel>();

            // Appends a default pair, with a null name and 0x0 size, after the saved presets.
            foreach (var preset in presets.Append(default))
            {
                PresetViewModel.Add(rows, preset.Key, preset.Value);
            }

            return rows;
        }

        /// <summary>
        /// Keeps rows with a non-blank name and whole-number width and height, grouped by trimmed
        /// name with the last row winning. Rows HD 1280x720 and " HD " 1920x1080 yield HD
        /// 1920x1080.
        /// </summary>
        static Dictionary<string, Dimensions> ToDictionary(IEnumerable<PresetViewModel> rows) => rows
            .Where(r => !string.IsNullOrWhiteSpace(r.Name) && int.TryParse(r.Width, out _) && int.TryParse(r.Height, out _))
            .GroupBy(r => r.Name.Trim())
            .ToDictionary(g => g.Key, g => new Dimensions(int.Parse(g.Last().Width), int.Parse(g.Last().Height)));
    }
}
