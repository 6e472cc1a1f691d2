/*
 * Settings modal bound to a ConfigViewModel from the container. The back button saves every
 * settings file, then raises ModalClosed so App pops the modal. Returning true stops the default
 * back handling.
 */
using Xamarin.Forms;
using Tricycle.Models;
using Tricycle.UI.ViewModels;

namespace Tricycle.UI.Pages
{
    public partial class ConfigPage : ContentPage
    {
        readonly IAppManager _appManager;

        public ConfigPage(IAppManager appManager)
        {
            InitializeComponent();

            _appManager = appManager;
            BindingContext = AppState.IocContainer.GetInstance<ConfigViewModel>();
        }

        protected override bool OnBackButtonPressed()
        {
            ((ConfigViewModel)BindingContext).Save();
            _appManager.RaiseModalClosed();
            return true;
        }
    }
}
