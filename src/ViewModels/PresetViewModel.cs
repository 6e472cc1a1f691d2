/*
 * Editable rows for named size presets, plus a row for a saved template. Add appends a row and
 * wires it so the collection always ends in one blank row: after any edit or removal, a blank row
 * is appended if the last row has a name. TemplateViewModel keeps a fixed Name next to an editable
 * NewName and passes itself to the removal callback.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Tricycle.Models;

namespace Tricycle.UI.ViewModels
{
    public class PresetViewModel : ViewModelBase
    {
        public string Name { get => Get<string>(); set => Set(value); }
        public string Width { get => Get<string>(); set => Set(value); }
        public string Height { get => Get<string>(); set => Set(value); }
        public Command RemoveCommand { get; private set; }

        public static void Add(ObservableCollection<PresetViewModel> rows, string name, Dimensions dimensions)
        {
            // A null name makes a blank row with empty width and height.
            var row = new PresetViewModel { Name = name, Width = name == null ? null : $"{dimensions.Width}", Height = name == null ? null : $"{dimensions.Height}" };

            row.RemoveCommand = new Command(() =>
            {
                rows.Remove(row);
                EndWithEmptyRow(rows);
            });
            // Editing any row, including typing a name into the blank one, appends a fresh blank
            // row when needed.
            row.PropertyChanged += (sender, args) => EndWithEmptyRow(rows);
            rows.Add(row);
        }

        static void EndWithEmptyRow(ObservableCollection<PresetViewModel> rows)
        {
            if (rows.Count == 0 || !string.IsNullOrEmpty(rows.Last().Name))
            {
                Add(rows, null, default);
            }
        }
    }

    public class TemplateViewModel
    {
        public TemplateViewModel(string name, Action<TemplateViewModel> remove)
        {
            Name = name;
            NewName = name;
            RemoveCommand = new Command(() => remove(this));
        }

        public string Name { get; }
        public string NewName { get; set; }
        public Command RemoveCommand { get; }
    }
}
