/*
 * Root application: shows MainPage and turns IAppManager events into navigation. Open events push
 * a config or preview modal, close events pop the top modal, and alerts show with one OK button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Tricycle.UI.Pages;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace Tricycle.UI
{
    public partial class App : Application
    {
        public App(IAppManager appManager)
        {
            InitializeComponent();

            MainPage = new MainPage(appManager);
            // The preview page takes the job MainPage holds at the moment the modal opens.
            appManager.ModalOpened += modal => MainPage.Navigation.PushModalAsync(modal == Modal.Config
                ? new ConfigPage(appManager)
                : (Page)new PreviewPage(appManager, ((MainPage)MainPage).GetTranscodeJob()));
            appManager.ModalClosed += () => MainPage.Navigation.PopModalAsync();
            appManager.AlertRaised += (title, message) => MainPage.DisplayAlert(title, message, "OK");
        }
    }
}
