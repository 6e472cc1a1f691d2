// Stand-in for the platform's host program (its window and menu): it starts the app on the platform
// stand-in and reads typed commands in place of clicks; see the README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Input;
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

            for (var line = Console.ReadLine(); line != null && line != "quit"; line = Console.ReadLine())
            {
                var words = line.Trim().Split(' ', 3).Append(string.Empty).ToArray();

                try
                {
                    switch (words[0])
                    {
                        case "show":
                            Console.WriteLine(_top.GetType().Name);
                            Print(_top.BindingContext, "  ");
                            break;
                        case "set":
                            Set(words[1], words[2]);
                            break;
                        case "run" when ((ICommand)Resolve(words[1])).CanExecute(null):
                            ((ICommand)Resolve(words[1])).Execute(null);
                            break;
                        case "menu" when words[1] == "preferences":
                            appManager.RaiseModalOpened(Modal.Config);
                            break;
                        case "menu" when words[1] == "save-template":
                            appManager.RaiseTemplateSaved(words[2]);
                            break;
                        case "menu" when words[1] == "apply-template":
                            appManager.RaiseTemplateApplied(words[2]);
                            break;
                        case "back":
                            _top.SendBackButtonPressed();
                            break;
                        case "wait":
                            var deadline = DateTime.Now.AddMinutes(5);

                            while (Format(Resolve(words[1])) != words[2] && DateTime.Now < deadline)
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

        /// <summary>
        /// Follows a path such as AudioOutputs[0].SelectedFormat from the top page's view model.
        /// </summary>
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
            var options = property.Name.Replace("Selected", string.Empty);
            var list = (target.GetType().GetProperty(options + "Options") ?? target.GetType().GetProperty(options + "s"))?.GetValue(target);

            property.SetValue(target, property.PropertyType == typeof(ListItem)
                ? ((IList<ListItem>)list).First(o => o.Name == text)
                : Convert.ChangeType(text, property.PropertyType, CultureInfo.InvariantCulture));
        }

        static void Print(object obj, string indent)
        {
            foreach (var property in obj.GetType().GetProperties().Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType)))
            {
                var value = property.GetValue(obj);
                var items = value is string ? null : (value as IEnumerable)?.Cast<object>().ToList();

                if (items?.Any(i => !(i is ListItem)) == true)
                {
                    Console.WriteLine($"{indent}{property.Name}:");

                    for (int i = 0; i < items.Count; i++)
                    {
                        Console.WriteLine($"{indent}  [{i}]");
                        Print(items[i], indent + "    ");
                    }
                }
                else if (items == null && value?.GetType().IsClass == true && value.GetType().Namespace.StartsWith("Tricycle") && !(value is ListItem))
                {
                    Console.WriteLine($"{indent}{property.Name}:");
                    Print(value, indent + "  ");
                }
                else
                {
                    Console.WriteLine($"{indent}{property.Name} = {Format(items == null ? value : string.Join(" | ", items))}");
                }
            }
        }

        static string Format(object value) => string.Format(CultureInfo.InvariantCulture, "{0}", value);
    }
}
