/*
 * Shows a single-folder picker that opens at the given folder and returns the chosen folder's
 * path, or null when the user cancels.
 */
namespace Services
{
    public static class DirectoryPromptService
    {
        public static string Prompt(string initialDirectory)
        {
            string folderPath = null;
            // The using block disposes the dialog once it has closed, before the path is returned.
            using (var dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog())
            {
                dialog.Title = "Wybierz katalog";

                dialog.IsFolderPicker = true;
                dialog.InitialDirectory = initialDirectory;

                dialog.AddToMostRecentlyUsedList = false;
                dialog.AllowNonFileSystemItems = true;
                dialog.DefaultDirectory = initialDirectory;
                dialog.EnsureFileExists = true;
                dialog.EnsurePathExists = true;
                dialog.EnsureReadOnly = false;
                dialog.EnsureValidNames = true;
                dialog.Multiselect = false;
                dialog.ShowPlacesList = true;

                // Any result other than Ok leaves folderPath null; with IsFolderPicker set,
                // FileName holds the chosen folder.
                if (dialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                {
                    folderPath = dialog.FileName;
                }
            }
            return folderPath;
        }
    }
}
