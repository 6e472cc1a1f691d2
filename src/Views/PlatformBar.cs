/*
 * Builds the app's platform bars from one set of bindable properties. The Toolbar and StatusBar
 * getters create fresh controls bound back to this view's properties, and Show lays any sequence
 * of them out in one horizontal row as the Content. Each subclass picks its controls in its
 * constructor: WindowsToolbar and WindowsStatusBar show one group each, and MacTitleBar shows both
 * groups in a single row. Callers bind commands, status text and progress onto the bar, and the
 * inner controls follow those values.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Tricycle.UI.Views
{
    public abstract class PlatformBar : ContentView
    {
        public static readonly BindableProperty PreviewCommandProperty = Create<ICommand>(nameof(PreviewCommand));
        public static readonly BindableProperty StartCommandProperty = Create<ICommand>(nameof(StartCommand));
        public static readonly BindableProperty StartImageSourceProperty = Create<ImageSource>(nameof(StartImageSource));
        public static readonly BindableProperty IsSpinnerVisibleProperty = Create<bool>(nameof(IsSpinnerVisible));
        public static readonly BindableProperty StatusProperty = Create<string>(nameof(Status));
        public static readonly BindableProperty ProgressProperty = Create<double>(nameof(Progress));
        public static readonly BindableProperty IsBackVisibleProperty = Create<bool>(nameof(IsBackVisible));

        public ICommand PreviewCommand { get => (ICommand)GetValue(PreviewCommandProperty); set => SetValue(PreviewCommandProperty, value); }
        public ICommand StartCommand { get => (ICommand)GetValue(StartCommandProperty); set => SetValue(StartCommandProperty, value); }
        public ImageSource StartImageSource { get => (ImageSource)GetValue(StartImageSourceProperty); set => SetValue(StartImageSourceProperty, value); }
        public bool IsSpinnerVisible { get => (bool)GetValue(IsSpinnerVisibleProperty); set => SetValue(IsSpinnerVisibleProperty, value); }
        public string Status { get => (string)GetValue(StatusProperty); set => SetValue(StatusProperty, value); }
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public bool IsBackVisible { get => (bool)GetValue(IsBackVisibleProperty); set => SetValue(IsBackVisibleProperty, value); }

        /// <summary>
        /// Each read builds new controls, so views taken from one read belong to one layout only;
        /// the start button binds both its command and its image source.
        /// </summary>
        protected View[] Toolbar => new View[]
        {
            Bind(new Button { Text = "Preview" }, Button.CommandProperty, nameof(PreviewCommand)),
            Bind(Bind(new PlatformButton(), ImageButton.CommandProperty, nameof(StartCommand)), ImageButton.SourceProperty, nameof(StartImageSource))
        };

        protected View[] StatusBar => new View[]
        {
            Bind(new ActivityIndicator(), ActivityIndicator.IsRunningProperty, nameof(IsSpinnerVisible)),
            Bind(new Label(), Label.TextProperty, nameof(Status)),
            Bind(new ProgressBar { HorizontalOptions = LayoutOptions.FillAndExpand }, ProgressBar.ProgressProperty, nameof(Progress))
        };

        /// <summary>
        /// Replaces the whole Content on every call and adds the views left to right in the order
        /// given.
        /// </summary>
        protected void Show(IEnumerable<View> views)
        {
            var bar = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 5 };

            foreach (var view in views)
            {
                bar.Children.Add(view);
            }

            Content = bar;
        }

        /// <summary>
        /// The binding source is this bar rather than the inherited BindingContext, so the inner
        /// control mirrors the bar's property; the same view is returned so that bindings can be
        /// chained.
        /// </summary>
        protected T Bind<T>(T view, BindableProperty property, string path) where T : View
        {
            view.SetBinding(property, new Binding(path, source: this));
            return view;
        }

        static BindableProperty Create<T>(string name) => BindableProperty.Create(name, typeof(T), typeof(PlatformBar));
    }

    public class WindowsToolbar : PlatformBar
    {
        public WindowsToolbar() => Show(Toolbar);
    }

    public class WindowsStatusBar : PlatformBar
    {
        public WindowsStatusBar() => Show(StatusBar);
    }

    public class MacTitleBar : PlatformBar
    {
        public MacTitleBar()
        {
            Show(Toolbar.Concat(StatusBar));
        }
    }
}
