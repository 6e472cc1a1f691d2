/*
 * Code-behind for a XAML-defined content view, whose markup is compiled at build time.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tricycle.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralConfigSection : ContentView
    {
        public GeneralConfigSection()
        {
            // Builds the controls declared in the paired XAML, so it must run before any are
            // accessed.
            InitializeComponent();
        }
    }
}
