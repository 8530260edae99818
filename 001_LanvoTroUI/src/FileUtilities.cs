/*
 * Reads whole text files and rewrites them by writing a timestamped temp file first and then
 * moving or swapping it into place, so the target is only touched once the new content is fully
 * written. Callers pass the lock object that serializes access to one file.
 */
using System.Globalization;
using BrateRel.Shared.Core;
using System.IO;

namespace LanvoTro.UI
{
    internal class FileUtilities
    {

        public static string GetTextFileContents(string filePath, object padlock)
        {
            lock (padlock)
            {
                if (File.Exists(filePath) == false)
                {
                    // A missing file returns null rather than throwing; PreferenceManager treats
                    // that the same as empty content.
                    return null;
                }

                using (var fileStream = System.IO.File.OpenRead(filePath))
                using (System.IO.TextReader textReader = new System.IO.StreamReader(fileStream))
                {
                    return textReader.ReadToEnd();
                }
            }
        }

        public static void SafelyCreateOrReplaceTextFile(string filePath, string fileContents, object padlock)
        {

            Guard.IsNotNull(filePath, "filePath");

            var directoryName = System.IO.Path.GetDirectoryName(filePath);
            Guard.IsNotNull(directoryName, "couldn't parse directory.");

            // Creates any missing parent folders; this does nothing when they already exist, and
            // it runs outside the lock.
            System.IO.Directory.CreateDirectory(directoryName);

            var timeTicks = System.DateTime.UtcNow.Ticks;
            // For example, prefs.json at ticks 638000000000000000 is written first to
            // prefs.json.638000000000000000.temp.
            var savePath = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.temp", filePath, timeTicks);

            lock (padlock)
            {
                using (var stream = System.IO.File.Create(savePath))
                using (var streamWriter = new System.IO.StreamWriter(stream))
                {
                    streamWriter.Write(fileContents);
                }

                if (System.IO.File.Exists(filePath) == false)
                {
                    // On the first save there is nothing to replace, so the temp file is simply
                    // renamed.
                    System.IO.File.Move(savePath, filePath);
                }
                else
                {
                    var backupPath = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.bak", filePath, timeTicks);
                    // Replace puts the new content in place and keeps the old file at backupPath,
                    // which is deleted straight away.
                    System.IO.File.Replace(savePath, filePath, backupPath);
                    System.IO.File.Delete(backupPath);
                }
            }
        }

    }
}
