/*
 * Maps each KnownFolder value to its shell known-folder GUID and asks the native shell for that
 * folder's path on disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace Veldadex.Utils.Windows.Native {
    public static class Shell32 {
        public enum KnownFolder {
            Download,
        }

        /// <summary>
        /// The known-folder GUID for the user's Downloads folder.
        /// </summary>
        private static readonly ReadOnlyDictionary<KnownFolder, Guid> KnownFolderGuids
            = new Dictionary<KnownFolder, Guid> {
                { 
                    KnownFolder.Download, 
                    new Guid("{374DE290-123F-4565-9164-39C4925E467B}") 
                },
            }.ToReadOnlyDictionary(); 
 
        public static string SHGetKnownFolderPath(KnownFolder folder) {
            // A value missing from the dictionary throws KeyNotFoundException here, before any
            // native call.
            var folderId = KnownFolderGuids[folder];
            // Flags 0 ask for default behaviour, and a zero token means the current user.
            return Shell32Native.SHGetKnownFolderPath(
                in folderId, 0, IntPtr.Zero
            );
        }
    }
}
