/*
 * View model for one audio output row, where the chosen track limits which mixdowns are offered.
 * Track options come in from outside, while format and mixdown lists are built here.
 */
using Tricycle.Models;
using Tricycle.Models.Media;

namespace Tricycle.UI.ViewModels
{
    public class AudioOutputViewModel : ViewModelBase
    {
        static readonly ListItem[] Mixdowns =
            { new ListItem("Mono", AudioMixdown.Mono), new ListItem("Stereo", AudioMixdown.Stereo), new ListItem("Surround 5.1", AudioMixdown.Surround5dot1) };

        public AudioOutputViewModel(IList<ListItem> trackOptions)
        {
            TrackOptions = trackOptions;
            FormatOptions = new[] { new ListItem("AAC", AudioFormat.Aac), new ListItem("Dolby Digital", AudioFormat.Ac3) };
            // Takes the first option, so trackOptions must not be empty; handlers attached later
            // miss TrackSelected for this first pick.
            SelectedTrack = trackOptions[0];
            SelectedFormat = FormatOptions[0];
        }

        public event Action TrackSelected;

        public bool IsEnabled { get => Get<bool>(); set => Set(value); }
        public IList<ListItem> TrackOptions { get; }
        public IList<ListItem> FormatOptions { get; }
        public ListItem SelectedFormat { get => Get<ListItem>(); set => Set(value); }
        public IList<ListItem> MixdownOptions { get => Get<IList<ListItem>>(); set => Set(value); }
        public ListItem SelectedMixdown { get => Get<ListItem>(); set => Set(value); }

        public ListItem SelectedTrack
        {
            get => Get<ListItem>();
            set
            {
                if (Set(value))
                {
                    // A track without audio stream info counts as 0 channels, which leaves no
                    // mixdown and a null selection.
                    var channels = (value?.Value as AudioStreamInfo)?.ChannelCount ?? 0;

                    // Offers mixdowns up to the channel count and picks the highest: 2 channels
                    // give Mono and Stereo with Stereo chosen, and 6 give all three with 5.1
                    // chosen.
                    MixdownOptions = Mixdowns.Where(m => (int)m.Value <= channels).ToList();
                    SelectedMixdown = MixdownOptions.LastOrDefault();
                    TrackSelected?.Invoke();
                }
            }
        }
    }
}
