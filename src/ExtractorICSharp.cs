using System;
using System.IO;
using UnityEngine;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

public class ExtractorICSharp : MonoBehaviour
{
    public delegate void on_extract_finish();
    public on_extract_finish on_extract;

    /// <summary>
    /// Writes every file entry under outFolder, creating subfolders as needed; an empty outFolder
    /// means the current directory. on_extract runs from finally, so it also fires when an entry
    /// fails, as long as the archive opened.
    /// </summary>
    public void extract(string archiveFilenameIn, string password, string outFolder)
    {
        ZipFile zf = null;
        try
        {
            FileStream fs = System.IO.File.OpenRead(archiveFilenameIn);
            zf = new ZipFile(fs);

            if (!String.IsNullOrEmpty(password))
            {               
                zf.Password = password;     // AES encrypted entries are handled automatically
            }
            string baseFolder = System.IO.Path.GetFullPath(String.IsNullOrEmpty(outFolder) ? "." : outFolder);
            // The trailing separator makes the prefix check stop at a folder boundary, so "out"
            // does not match "output".
            if (!baseFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                baseFolder += System.IO.Path.DirectorySeparatorChar;
            foreach (ZipEntry zipEntry in zf) {
                if (!zipEntry.IsFile) {
                    continue;           // Ignore directories
                }
                String entryFileName = zipEntry.Name;

                // GetFullPath resolves ".." in entry names, so the prefix check sees the real
                // target.
                String fullZipToPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(outFolder, entryFileName));
                if (!fullZipToPath.StartsWith(baseFolder, StringComparison.Ordinal)) {
                    continue;           // Ignore entries outside the output folder
                }

                byte[] buffer = new byte[4096];
                Stream zipStream = zf.GetInputStream(zipEntry);
                string directoryName = System.IO.Path.GetDirectoryName(fullZipToPath);
                if (directoryName.Length > 0)
                    System.IO.Directory.CreateDirectory(directoryName);

                // Unzip file in buffered chunks. This is just as fast as unpacking to a buffer the full size
                // of the file, but does not waste memory.
                // The "using" will close the stream even if an exception occurs.
                using (FileStream streamWriter = System.IO.File.Create(fullZipToPath))
                {
                    StreamUtils.Copy(zipStream, streamWriter, buffer);
                }
            }
        }
        finally
        {
            if (null != zf)
            {
                MonoConsole.log("finished", on_extract);
                // Because of this, Close also closes the FileStream opened above.
                zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                zf.Close(); // Ensure we release resources
                if (null != on_extract)
                {
                    MonoConsole.log("----------------");
                    on_extract();
                }
            }
        }
    }
}
