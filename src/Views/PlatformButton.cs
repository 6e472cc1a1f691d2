/*
 * An image button with a transparent background.
 */
using Xamarin.Forms;

namespace Tricycle.UI.Views
{
    public class PlatformButton : ImageButton
    {
        public PlatformButton()
        {
            BackgroundColor = Color.Transparent;
        }
    }
}
