namespace Tricycle.IO
{
    /// <summary>
    /// The platform's file dialogs; each returns the chosen path, or null when cancelled.
    /// </summary>
    public interface IFileBrowser
    {
        Task<string> BrowseToOpen();
        Task<string> BrowseToSave(string defaultFileName);
    }

    public interface IFolderBrowser
    {
        Task<string> Browse(string defaultDirectory);
    }
}
