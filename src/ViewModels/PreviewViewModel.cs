using Tricycle.Media;
using Tricycle.Models.Jobs;

namespace Tricycle.UI.ViewModels
{
    public class PreviewViewModel : ViewModelBase
    {
        public PreviewViewModel(IPreviewImageGenerator imageGenerator, TranscodeJob job)
        {
            imageGenerator.Generate(job).ContinueWith(t => ImageFileName = t.Result);
        }

        public string ImageFileName { get => Get<string>(); set => Set(value); }
    }
}
