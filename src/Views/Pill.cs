using Xamarin.Forms;

namespace Tricycle.UI.Views
{
    public class Pill : Frame
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(Pill));

        public Pill()
        {
            var label = new Label { FontSize = 10, TextColor = Color.White };

            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            BackgroundColor = Color.Gray;
            CornerRadius = 6;
            HasShadow = false;
            Padding = new Thickness(6, 1);
            Content = label;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
