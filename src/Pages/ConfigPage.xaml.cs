using System.Collections.Generic;
using Xamarin.Forms;
using Tricycle.IO;
using Tricycle.Models;
using Tricycle.Models.Config;
using Tricycle.Models.Templates;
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
            _viewModel = new ConfigViewModel(
                AppState.IocContainer.GetInstance<IConfigManager<TricycleConfig>>(),
                AppState.IocContainer.GetInstance<IConfigManager<FFmpegConfig>>(),
                AppState.IocContainer.GetInstance<IConfigManager<Dictionary<string, JobTemplate>>>(),
                AppState.IocContainer.GetInstance<IFolderBrowser>());
            BindingContext = _viewModel;
        }

        protected override bool OnBackButtonPressed()
        {
            _viewModel.Save();
            _appManager.RaiseModalClosed();
            return true;
        }
    }
}
