using Xamarin.Forms;
using Tricycle.Models;
using Tricycle.UI.ViewModels;

namespace Tricycle.UI.Pages
{
    public partial class ConfigPage : ContentPage
    {
        readonly IAppManager _appManager;
        readonly ConfigViewModel _viewModel;

        public ConfigPage(IAppManager appManager)
        {
            InitializeComponent();

            _appManager = appManager;
            BindingContext = _viewModel = AppState.IocContainer.GetInstance<ConfigViewModel>();
        }

        protected override bool OnBackButtonPressed()
        {
            _viewModel.Save();
            _appManager.RaiseModalClosed();
            return true;
        }
    }
}
