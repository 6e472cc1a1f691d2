/*
 * Code-behind for a Xamarin.Forms view whose layout comes from XAML.
 */
using Xamarin.Forms;

namespace Tricycle.UI.Views
{
    public partial class VideoConfigSection : ContentView
    {
        public VideoConfigSection()
        {
            // Builds the XAML-defined children; they are null before this call.
            InitializeComponent();
        }
    }
}
