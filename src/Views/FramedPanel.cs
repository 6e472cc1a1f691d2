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
                var frame = new Frame { HasShadow = false, Padding = 5, Content = new ContentPresenter() };

                title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: RelativeBindingSource.TemplatedParent));
                frame.SetDynamicResource(BackgroundColorProperty, "PanelBackgroundColor");
                frame.SetDynamicResource(Frame.BorderColorProperty, "BorderColor");
                return new StackLayout { Spacing = 2, Children = { title, frame } };
            });
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
    }
}
