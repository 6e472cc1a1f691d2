/*
 * Saved selections of the job form, stored by name in the templates.json dictionary that the
 * settings page renames and prunes. Choices are kept as strings and plain numbers rather than
 * model types, and each audio output keeps its own format and mixdown choice.
 */
namespace Tricycle.Models.Templates
{
    public class JobTemplate
    {
        public string SelectedContainerFormat { get; set; }
        public string SelectedVideoFormat { get; set; }
        public double Quality { get; set; }
        public bool IsHdrChecked { get; set; }
        public string SelectedSize { get; set; }
        public string SelectedCropOption { get; set; }
        public bool IsAutocropChecked { get; set; }
        public string SelectedAspectRatio { get; set; }
        public int CropTop { get; set; }
        public int CropBottom { get; set; }
        public int CropLeft { get; set; }
        public int CropRight { get; set; }
        public bool IsDenoiseChecked { get; set; }
        public bool IsForcedSubtitlesChecked { get; set; }
        public IList<AudioTemplate> AudioOutputs { get; set; }
    }

    public class AudioTemplate
    {
        public string SelectedFormat { get; set; }
        public string SelectedMixdown { get; set; }
    }
}
