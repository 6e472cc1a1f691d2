// Stand-in for the platform's host program (its window and menu): it starts the app on the platform
// stand-in and reads typed commands in place of clicks; see the README.
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Tricycle.UI;
using Tricycle.UI.ViewModels;

namespace Tricycle.Host
{
    static class Program
    {
        static Page _top;

        static void Main(string[] args)
        {
            var browser = new ConsoleBrowser();

            PlatformServices.Init();
            AppBootstrapper.Initialize(browser, browser, args.Length > 0
                ? args[0]
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Tricycle"));

            var appManager = new AppManager();
            var app = new App(appManager);

            // Every alert is printed and accepted at once, whereas the WPF platform shows a dialog
            // and waits for the user's answer.
            MessagingCenter.Subscribe<Page, AlertArguments>(app, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"ALERT {alert.Title}: {alert.Message}");
                alert.SetResult(true);
            });
            app.ModalPushed += (sender, e) =>
            {
                _top.SendDisappearing();
                PlatformServices.Show(_top = e.Modal);
            };
            app.ModalPopped += (sender, e) =>
            {
                e.Modal.SendDisappearing();
                PlatformServices.Show(_top = app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage);
            };
            PlatformServices.Show(_top = app.MainPage);

            var menu = new Dictionary<string, Action<string>>
            {
                ["preferences"] = name => appManager.RaiseModalOpened(Modal.Config),
                ["save-template"] = appManager.RaiseTemplateSaved,
                ["apply-template"] = appManager.RaiseTemplateApplied
            };

            for (var line = Console.ReadLine(); line != null && line != "quit"; line = Console.ReadLine())
            {
                var words = line.Trim().Split(' ', 3).Append(string.Empty).ToArray();

                try
                {
                    switch (words[0])
                    {
                        case "show":
                            Console.WriteLine(_top.GetType().Name + " " +
                                JsonConvert.SerializeObject(_top.BindingContext, Formatting.Indented));
                            break;
                        case "set":
                            Set(words[1], words[2]);
                            break;
                        case "run" when ((ICommand)Resolve(words[1])).CanExecute(null):
                            ((ICommand)Resolve(words[1])).Execute(null);
                            break;
                        case "menu":
                            menu[words[1]](words[2]);
                            break;
                        case "back":
                            _top.SendBackButtonPressed();
                            break;
                        case "wait":
                            for (var deadline = DateTime.Now.AddMinutes(5); Format(Resolve(words[1])) != words[2] && DateTime.Now < deadline;)
                            {
                                Thread.Sleep(100);
                            }

                            Console.WriteLine($"{words[1]} = {Format(Resolve(words[1]))}");
                            break;
                        default:
                            Console.WriteLine($"Not done: {line}");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"ERROR {ex.GetBaseException().Message}");
                }
            }
        }

        static object Resolve(string path)
        {
            var value = _top.BindingContext;

            foreach (Match match in Regex.Matches(path, @"(\w+)(?:\[(\d+)\])?"))
            {
                value = value.GetType().GetProperty(match.Groups[1].Value).GetValue(value);
                value = match.Groups[2].Success ? ((IList)value)[int.Parse(match.Groups[2].Value)] : value;
            }

            return value;
        }

        static void Set(string path, string text)
        {
            var dot = path.LastIndexOf('.');
            var target = dot < 0 ? _top.BindingContext : Resolve(path.Substring(0, dot));
            var property = target.GetType().GetProperty(path.Substring(dot + 1));
            // SelectedSize's options are SizeOptions; SelectedCropOption's are CropOptions.
            var options = path.Substring(dot + 1).Replace("Selected", string.Empty);
            var list = (IList<ListItem>)(target.GetType().GetProperty(options + "Options") ?? target.GetType().GetProperty(options + "s"))?.GetValue(target);

            property.SetValue(target, list?.First(o => o.Name == text) ?? Convert.ChangeType(text, property.PropertyType, CultureInfo.InvariantCulture));
        }

        static string Format(object value) => string.Format(CultureInfo.InvariantCulture, "{0}", value);
    }
}
