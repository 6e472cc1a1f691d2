/*
 * Loads one settings object from JSON, preferring the user's copy over the shipped default.
 * Changes are saved only to the user's copy, and its folder is created first.
 */
using System.IO.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Tricycle.IO
{
    public interface IConfigManager<T>
    {
        T Config { get; }

        void Save(T config);
    }

    public class JsonConfigManager<T> : IConfigManager<T>
    {
        readonly IFileSystem _fileSystem;
        readonly string _userFileName;

        public JsonConfigManager(IFileSystem fileSystem, string defaultFileName, string userFileName)
        {
            _fileSystem = fileSystem;
            _userFileName = userFileName;
            // Loaded once at construction, so a missing chosen file or bad JSON makes the
            // constructor throw.
            Config = JsonConvert.DeserializeObject<T>(fileSystem.File.ReadAllText(
                fileSystem.File.Exists(userFileName) ? userFileName : defaultFileName));
        }

        public T Config { get; private set; }

        public void Save(T config)
        {
            _fileSystem.Directory.CreateDirectory(_fileSystem.Path.GetDirectoryName(_userFileName));
            // Config is replaced before writing, and enums are written by name.
            _fileSystem.File.WriteAllText(_userFileName, JsonConvert.SerializeObject(Config = config, Formatting.Indented, new StringEnumConverter()));
        }
    }
}
