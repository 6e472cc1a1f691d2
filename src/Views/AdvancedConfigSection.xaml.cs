/*
 * Code-behind for a view whose layout comes entirely from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Tricycle.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvancedConfigSection : ContentView
    {
        public AdvancedConfigSection()
        {
            // Builds the controls from the markup; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
