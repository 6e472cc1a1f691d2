/*
 * A Picker whose items and selection are ListItem objects. A change to ItemsSource or SelectedItem
 * rebuilds the native list from the names and re-selects by position, and a user's choice is
 * copied back into SelectedItem, which binds two-way.
 */
using Xamarin.Forms;
using Tricycle.UI.ViewModels;

namespace Tricycle.UI.Views
{
    public class BindablePicker : Picker
    {
        public static new readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IList<ListItem>), typeof(BindablePicker), propertyChanged: Update);

        public static new readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(ListItem), typeof(BindablePicker), defaultBindingMode: BindingMode.TwoWay, propertyChanged: Update);

        /// <summary>
        /// Set while Update rebuilds the items, so the index changes it causes aren't written back
        /// into SelectedItem.
        /// </summary>
        bool _isUpdating;

        public BindablePicker()
        {
            SelectedIndexChanged += (sender, args) =>
            {
                if (!_isUpdating && SelectedIndex >= 0)
                {
                    SelectedItem = ItemsSource[SelectedIndex];
                }
            };
        }

        public new IList<ListItem> ItemsSource
        {
            get => (IList<ListItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public new ListItem SelectedItem
        {
            get => (ListItem)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        static void Update(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (BindablePicker)bindable;
            var items = picker.ItemsSource ?? new ListItem[0];

            picker._isUpdating = true;
            picker.Items.Clear();

            foreach (var item in items)
            {
                picker.Items.Add(item.Name);
            }

            // IndexOf compares ListItem by reference, so SelectedItem must be an instance taken
            // from ItemsSource; otherwise it returns -1 and the selection is cleared.
            picker.SelectedIndex = items.IndexOf(picker.SelectedItem);
            picker._isUpdating = false;
        }
    }
}
