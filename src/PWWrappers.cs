/*
 * Declares P/Invoke entry points into the ProjectWise client libraries, plus string and path
 * helpers over them. The Select calls return an int, and the Get...Property calls take a property
 * id and an index into the rows the last select produced. Reads must therefore follow the select
 * they belong to, and another select changes what they return. String properties come back as
 * pointers owned by the client and are copied into managed strings straight away.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RalraLin
{
    /// <summary>
    /// Calls into the ProjectWise client (dmscli.dll, dmawin.dll), a native library of the host
    /// machine. Strings are wide characters, and every BOOL is marshalled as a Win32 BOOL.
    /// </summary>
    public static class PWWrappers
    {
        #region Constants
        /// <summary>
        /// Dialog result of an aborted dialog.
        /// </summary>
        public const uint IDABORT = 3;
        #endregion Constants

        #region Dialogs (dmawin.dll)
        /// <summary>
        /// Because the title is a StringBuilder, it travels as a writable wide-character buffer
        /// rather than as a read-only string.
        /// </summary>
        [DllImport("dmawin.dll", CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectProjectDlg(IntPtr hWndParent, StringBuilder title, int projectId);
        #endregion Dialogs (dmawin.dll)

        #region Projects (dmscli.dll)
        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectChildProjects(int projectId);

        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetProjectNumericProperty(int propertyId, int index);

        /// <summary>
        /// With CharSet.Unicode the bufferSize counts characters. It must not exceed the
        /// StringBuilder's capacity, or the client can write past the managed buffer. The same rule
        /// holds for every StringBuilder and bufferSize pair below.
        /// </summary>
        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern bool aaApi_GetProjectNamePath2(int projectId, bool useDesc, char separator, StringBuilder path, int bufferSize);
        #endregion Projects (dmscli.dll)

        #region Documents (dmscli.dll)
        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectDocumentsByProjectId(int projectId);

        /// <summary>
        /// The import returns IntPtr rather than string. A string return would make the marshaller
        /// free the client's memory after copying it.
        /// </summary>
        [DllImport("dmscli.dll", CharSet = CharSet.Unicode, EntryPoint = "aaApi_GetDocumentStringProperty")]
        private static extern IntPtr aaApi_GetDocumentStringPropertyPtr(int propertyId, int index);

        /// <summary>
        /// The string belongs to the client, so it is copied and not freed.
        /// </summary>
        public static string aaApi_GetDocumentStringProperty(int propertyId, int index)
        {
            // PtrToStringUni gives null for a zero pointer, so a failed lookup returns null
            // instead of throwing.
            return Marshal.PtrToStringUni(aaApi_GetDocumentStringPropertyPtr(propertyId, index));
        }

        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetDocumentNumericProperty(int propertyId, int index);

        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern bool aaApi_GetDocumentFileName(int projectId, int documentId, StringBuilder fileName, int bufferSize);

        /// <summary>
        /// The bool return reports whether the query itself succeeded; the answer comes back
        /// through checkedOutToMe.
        /// </summary>
        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern bool aaApi_IsDocumentCheckedOutToMe(int projectId, int documentId, ref bool checkedOutToMe);

        /// <summary>
        /// workingDir is read by the client, and fileName is the buffer that receives the local
        /// file path.
        /// </summary>
        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CheckOutDocument(int projectId, int documentId, string workingDir, StringBuilder fileName, int bufferSize);

        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CopyOutDocument(int projectId, int documentId, string workingDir, StringBuilder fileName, int bufferSize);

        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern bool aaApi_CheckInDocument(int projectId, int documentId);

        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern bool aaApi_FreeDocument(int projectId, int documentId, int userId);
        #endregion Documents (dmscli.dll)

        #region Locations and users (dmscli.dll)
        /// <summary>
        /// Null strings are passed as null pointers.
        /// </summary>
        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectLocationsByProp(int projectId, int documentId, int userId, string type, string node, string path);

        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetLocationNumericProperty(int propertyId, int index);

        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern int aaApi_GetCurrentUserId();

        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern int aaApi_SelectUser(int userId);

        [DllImport("dmscli.dll", CharSet = CharSet.Unicode, EntryPoint = "aaApi_GetUserStringProperty")]
        private static extern IntPtr aaApi_GetUserStringPropertyPtr(int propertyId, int index);

        /// <summary>
        /// The string belongs to the client, so it is copied and not freed.
        /// </summary>
        public static string aaApi_GetUserStringProperty(int propertyId, int index)
        {
            return Marshal.PtrToStringUni(aaApi_GetUserStringPropertyPtr(propertyId, index));
        }

        [DllImport("dmscli.dll", CharSet = CharSet.Unicode)]
        public static extern bool aaApi_GetUserStringSetting(int settingId, StringBuilder value, int bufferSize);
        #endregion Locations and users (dmscli.dll)

        #region Helpers
        /// <summary>
        /// The folder's path with a trailing separator, or null when it cannot be resolved.
        /// </summary>
        public static string getPWFolderAddress(int folderId)
        {
            // The 1024-character buffer matches the bufferSize passed below, which keeps the
            // client's write inside it.
            StringBuilder path = new StringBuilder(1024);
            // The path uses backslashes between names (useDesc is false), and a failed call and an
            // empty path both give null.
            if (!aaApi_GetProjectNamePath2(folderId, false, '\\', path, 1024) || path.Length == 0)
            {
                return null;
            }
            // Trailing backslashes are trimmed before exactly one is appended, so "Root\Sub\" and
            // "Root\Sub" both become "Root\Sub\".
            return path.ToString().TrimEnd(new char[] { '\\' }) + "\\";
        }
        #endregion Helpers
    }
}
