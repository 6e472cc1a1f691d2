/*
 * Shows its Content in a Frame under a title label; the control template builds that layout for
 * the panel, and a ContentPresenter places the Content inside the frame.
 */
using Xamarin.Forms;

namespace Tricycle.UI.Views
{
    public class FramedPanel : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(FramedPanel));

        public FramedPanel()
        {
            ControlTemplate = new ControlTemplate(() =>
            {
                var title = new Label();

                // The label reads Title from the templated parent, so it follows this panel
                // whatever BindingContext the label inherits.
                title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: RelativeBindingSource.TemplatedParent));
                return new StackLayout { Children = { title, new Frame { Content = new ContentPresenter() } } };
            });
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }
}
