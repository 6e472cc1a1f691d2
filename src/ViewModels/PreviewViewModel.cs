using System.Threading.Tasks;
using Tricycle.Media;
using Tricycle.Models.Jobs;

namespace Tricycle.UI.ViewModels
{
    public class PreviewViewModel : ViewModelBase
    {
        public PreviewViewModel(IPreviewImageGenerator imageGenerator, TranscodeJob job)
        {
            IsSpinnerVisible = true;
            _ = Generate(imageGenerator, job);
        }

        public bool IsSpinnerVisible { get => Get<bool>(); set => Set(value); }
        public string ImageFileName { get => Get<string>(); set => Set(value); }

        async Task Generate(IPreviewImageGenerator imageGenerator, TranscodeJob job)
        {
            ImageFileName = await imageGenerator.Generate(job);
            IsSpinnerVisible = false;
        }
    }
}
