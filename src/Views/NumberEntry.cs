/*
 * Keeps an Entry numeric by undoing each edit that breaks the pattern: digits only, or, with
 * AllowDecimals, digits with at most one point.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Tricycle.UI.Views
{
    public class NumberEntry : Entry
    {
        public static readonly BindableProperty AllowDecimalsProperty =
            BindableProperty.Create(nameof(AllowDecimals), typeof(bool), typeof(NumberEntry));

        public NumberEntry()
        {
            TextChanged += (sender, args) =>
            {
                // Empty text matches, so clearing is allowed; with decimals "1.", ".5" and "."
                // pass, while "1.2.3" puts back the old text.
                if (!Regex.IsMatch(args.NewTextValue ?? string.Empty, AllowDecimals ? @"^\d*\.?\d*$" : @"^\d*$"))
                {
                    Text = args.OldTextValue;
                }
            };
        }

        public bool AllowDecimals
        {
            get => (bool)GetValue(AllowDecimalsProperty);
            set => SetValue(AllowDecimalsProperty, value);
        }
    }
}
