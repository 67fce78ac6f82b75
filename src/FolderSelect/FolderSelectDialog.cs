/*
 * Shows WinForms' FolderBrowserDialog to callers that hold only a raw window handle. Title and
 * InitialDirectory are copied into the dialog before it opens, and FileName takes the chosen path
 * only on OK.
 */
using System;
using System.Windows.Forms;

namespace RalraLin.FolderSelect
{
    /// <summary>
    /// Asks for a folder through WinForms' folder browser.
    /// </summary>
    public class FolderSelectDialog
    {
        #region Properties
        public string Title { get; set; } = "";
        public string InitialDirectory { get; set; } = "";
        /// <summary>
        /// The chosen folder, once ShowDialog has returned true.
        /// </summary>
        public string FileName { get; private set; } = "";
        #endregion Properties

        #region Public Methods
        public bool ShowDialog(IntPtr owner)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Title;
                dialog.SelectedPath = InitialDirectory;
                // A zero handle opens the dialog without an owner. Any result other than OK, such
                // as Cancel, returns false and leaves FileName as it was.
                if (dialog.ShowDialog(owner == IntPtr.Zero ? null : new OwnerWindow(owner)) != DialogResult.OK)
                {
                    return false;
                }
                FileName = dialog.SelectedPath;
                return true;
            }
        }
        #endregion Public Methods

        #region Private Classes
        /// <summary>
        /// Wraps a raw handle as the IWin32Window owner that WinForms' ShowDialog accepts.
        /// </summary>
        private class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
        #endregion Private Classes
    }
}
