/*
 * Turns a user-entered file path into a full path that is resolved against the folder of the saved
 * Grasshopper document. It appends the required extension when none is given and reports problems
 * as runtime errors on the calling component.
 */
using System;
using System.IO;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.DocObjects;

namespace THERB_UI.Utils
{
    public class FileUtil
    {
        /// <summary>
        /// Returns null when the document is unsaved or the path is empty. For example, with the
        /// document in C:\proj, the input "out" and the extension ".csv", the result is
        /// C:\proj\out.csv. A different extension is reported as an error, but the path is still
        /// returned with that extension.
        /// </summary>
        public static string AdjustFilePath(GH_Component gh,string filePath, string extension)
        {
            var path = gh.OnPingDocument().FilePath;
            if (string.IsNullOrEmpty(path))
            {
                gh.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The .gh file has not been saved. Save the .gh file before using this component.");
                return null;
            }
            var gh_fileDir = Path.GetDirectoryName(path);

            if (string.IsNullOrEmpty(filePath))
            {
                gh.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "File path is empty.");
                return null;
            }

            // Strips the surrounding double quotes that a path copied as text often carries.
            filePath = filePath.Trim('\"');

            var ext = Path.GetExtension(filePath);
            if (!string.Equals(ext, extension, StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrEmpty(ext))
                {
                    filePath += extension;
                }
                else
                {
                    gh.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Please specify '{extension}' instead of '{ext}' as the file name extension.");
                }
            }

            if (!Path.IsPathRooted(filePath))
            {
                filePath = Path.Combine(gh_fileDir, filePath);
            }

            filePath = Path.GetFullPath(filePath);
            if (Path.GetDirectoryName(filePath) == "")
            {
                filePath = Path.Combine(gh_fileDir, filePath);
            }
            return filePath;
        }
    }
}
