/*
 * A Frame holding a label whose text is bound to this control's own Text, so setting Text updates
 * the label.
 */
using Xamarin.Forms;

namespace Tricycle.UI.Views
{
    public class Pill : Frame
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(Pill));

        public Pill()
        {
            Content = new Label();
            Content.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
