// Stand-ins for the platform's open, save and folder dialogs: each prints what it asks and reads
// the chosen path as the next input line; an empty line cancels.
using Tricycle.IO;

namespace Tricycle.Host
{
    public class ConsoleBrowser : IFileBrowser, IFolderBrowser
    {
        public Task<string> BrowseToOpen() => Ask("Open file:");
        public Task<string> BrowseToSave(string defaultFileName) => Ask($"Save as ({defaultFileName}):");
        public Task<string> Browse(string defaultDirectory) => Ask($"Choose folder ({defaultDirectory}):");

        static Task<string> Ask(string prompt)
        {
            Console.WriteLine(prompt);

            var line = Console.ReadLine()?.Trim();

            return Task.FromResult(string.IsNullOrEmpty(line) ? null : line);
        }
    }
}
