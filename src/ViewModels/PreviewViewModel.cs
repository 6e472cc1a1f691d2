/*
 * Shows a spinner while a preview image for the job is generated, then sets the image file name
 * and hides the spinner when the task finishes.
 */
using Tricycle.Media;
using Tricycle.Models.Jobs;

namespace Tricycle.UI.ViewModels
{
    public class PreviewViewModel : ViewModelBase
    {
        public PreviewViewModel(IPreviewImageGenerator imageGenerator, TranscodeJob job)
        {
            IsSpinnerVisible = true;
            imageGenerator.Generate(job).ContinueWith(t => (ImageFileName, IsSpinnerVisible) = (t.Result, false));
        }

        public string ImageFileName { get => Get<string>(); set => Set(value); }
        public bool IsSpinnerVisible { get => Get<bool>(); set => Set(value); }
    }
}
