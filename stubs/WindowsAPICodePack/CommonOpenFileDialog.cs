// Stand-in for Microsoft.WindowsAPICodePack's folder dialog (not served by the package registries
// here): the members DirectoryPromptService sets, shown through WinForms' FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        public string Title { get; set; }
        public bool IsFolderPicker { get; set; }
        public string InitialDirectory { get; set; }
        public bool AddToMostRecentlyUsedList { get; set; }
        public bool AllowNonFileSystemItems { get; set; }
        public string DefaultDirectory { get; set; }
        public bool EnsureFileExists { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool EnsureReadOnly { get; set; }
        public bool EnsureValidNames { get; set; }
        public bool Multiselect { get; set; }
        public bool ShowPlacesList { get; set; }
        public string FileName { get; private set; }

        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        /// <summary>
        /// Always opens a folder browser, unlike the library, where IsFolderPicker false picks
        /// files; Multiselect, EnsureFileExists and the other flags are ignored here.
        /// </summary>
        public CommonFileDialogResult ShowDialog()
        {
            dialog.Description = Title;
            dialog.SelectedPath = InitialDirectory ?? DefaultDirectory;
            if (dialog.ShowDialog() != DialogResult.OK)
                return CommonFileDialogResult.Cancel;
            FileName = dialog.SelectedPath;
            return CommonFileDialogResult.Ok;
        }

        public void Dispose() => dialog.Dispose();
    }
}
