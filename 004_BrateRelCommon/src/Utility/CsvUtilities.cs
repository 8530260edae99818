using System;
using System.Text;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Utility
{
    /// <summary>
    /// Responsible for performing common operations related to serializing data structures to CSV.
    /// </summary>
    public static class CsvUtilities
    {
        #region Methods

        /// <summary>
        /// Gets a properly escaped name for use in a csv row entry consisting of string containing commas, 
        /// escaping quotes, and accommodating possible embedded screen feeds within the string.
        /// </summary>
        /// <param name="value">An unescaped string value.</param>
        /// <param name="replacementBuffer">A string build replacement buffer reference that the caller can use to avoid unnecessary allocations.  Reset will be performed before use.</param>
        /// <returns>Possibly escaped string value that is safe to use for CSV serialization, 
        /// <paramref name="value"/> an empty string if input <paramref name="value"/> is null, empty, or white space.</returns>
        public static string GetCsvEscapedName(string value, StringBuilder replacementBuffer)
        {
            //Evaluate for empty strings:
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;

            //See if we need to escape the value:
            var dirty = false;
            // Only a quote, CR or LF marks the value for rewriting. A value containing only commas
            // is returned unchanged.
            foreach (var ch in value)
            {
                if (ch == '\"' ||
                    ch == '\r' ||
                    ch == '\n')
                {
                    dirty = true;
                    break;
                }
            }

            //If our evaluation reveals that this value doesn't need serialization setup, then return original value:
            if (!dirty) return value;

            //Use builder to do replacement sequences:
            replacementBuffer.Clear();

            // The caller's buffer is cleared and reused, so the returned string must be taken
            // before that buffer is used again.
            replacementBuffer.Append(value);

            //Replace e-value for CSV exports.
            replacementBuffer.Replace("\r\n", " ");
            // "\r\n" is replaced before the single characters so a Windows line break becomes one
            // space, not two.
            replacementBuffer.Replace('\r', ' ');
            replacementBuffer.Replace('\n', ' ');

            //Escape any quotes with an extra quote (i.e. '"' replaced by '""'):
            replacementBuffer.Replace("\"", "\"\"");

            return replacementBuffer.ToString();
        }

        #endregion
    }
}
