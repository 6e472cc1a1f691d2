/*
 * Lets a value depend on the OS version. Converting a WhenVersion to T picks the first When entry
 * whose comparison holds against Environment.OSVersion and turns that entry's string Value into T
 * with T's TypeConverter; if no entry matches, Default is returned.
 */
using System.Reflection;
using Xamarin.Forms;

namespace Tricycle.UI.Views
{
    public enum VersionComparison
    {
        LessThan,
        GreaterThanOrEqualTo
    }

    public class When
    {
        public VersionComparison Is { get; set; }
        public string Version { get; set; }
        public string Value { get; set; }
    }

    [ContentProperty(nameof(Versions))]
    public class WhenVersion<T>
    {
        public T Default { get; set; }
        public IList<When> Versions { get; } = new List<When>();

        public static implicit operator T(WhenVersion<T> whenVersion)
        {
            // An entry matches when "OS version ≥ Version" is true for GreaterThanOrEqualTo and
            // false for LessThan.
            var when = whenVersion.Versions.FirstOrDefault(w =>
                (Environment.OSVersion.Version >= new Version(w.Version)) == (w.Is == VersionComparison.GreaterThanOrEqualTo));
            // T must carry a TypeConverterAttribute, because the converter is looked up even when
            // Default is returned.
            var converter = Type.GetType(typeof(T).GetCustomAttribute<TypeConverterAttribute>().ConverterTypeName);

            return when == null ? whenVersion.Default : (T)((TypeConverter)Activator.CreateInstance(converter)).ConvertFromInvariantString(when.Value);
        }
    }
}
