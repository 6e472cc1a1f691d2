/*
 * Keeps bindable property values in a dictionary keyed by the calling property's name and raises
 * PropertyChanged only on real changes. ListItem pairs a display name with any value and is
 * written to JSON as its name alone.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Tricycle.UI.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A property that was never set reads as default(T).
        /// </summary>
        protected T Get<T>([CallerMemberName] string name = null) =>
            _values.TryGetValue(name, out var value) ? (T)value : default;

        protected bool Set<T>(T value, [CallerMemberName] string name = null)
        {
            // An equal value raises nothing; the first assignment always raises, even of a default
            // value, because its key doesn't exist yet.
            if (_values.TryGetValue(name, out var old) && Equals(old, value))
            {
                return false;
            }

            _values[name] = value;
            RaisePropertyChanged(name);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string name = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    [JsonConverter(typeof(ListItemConverter))]
    public class ListItem
    {
        public ListItem(string name, object value = null)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }

        public override string ToString() => Name;
    }

    class ListItemConverter : JsonConverter<ListItem>
    {
        /// <summary>
        /// Only the name is written; reading a ListItem back is not supported and throws.
        /// </summary>
        public override void WriteJson(JsonWriter writer, ListItem value, JsonSerializer serializer) => writer.WriteValue(value.Name);

        public override ListItem ReadJson(JsonReader reader, Type type, ListItem value, bool hasValue, JsonSerializer serializer) =>
            throw new NotSupportedException();
    }
}
