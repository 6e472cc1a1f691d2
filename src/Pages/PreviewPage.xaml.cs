/*
 * Preview modal for the job MainPage held when it opened, bound to a new PreviewViewModel built
 * with the preview image generator. The back button only raises ModalClosed, which App answers by
 * popping the modal.
 */
using Xamarin.Forms;
using Tricycle.Media;
using Tricycle.Models;
using Tricycle.Models.Jobs;
using Tricycle.UI.ViewModels;

namespace Tricycle.UI.Pages
{
    public partial class PreviewPage : ContentPage
    {
        readonly IAppManager _appManager;

        public PreviewPage(IAppManager appManager, TranscodeJob job)
        {
            InitializeComponent();

            _appManager = appManager;
            BindingContext = new PreviewViewModel(AppState.IocContainer.GetInstance<IPreviewImageGenerator>(), job);
        }

        protected override bool OnBackButtonPressed()
        {
            _appManager.RaiseModalClosed();
            return true;
        }
    }
}
