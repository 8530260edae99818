/*
 * Stores one JSON file per model type, or per type and custom identifier, under LibraryPath, using
 * Newtonsoft.Json for both directions. LibraryPath must be set before any read or write, because
 * the path lookup guards against null. Reads return a new T when the file is missing or blank.
 * Writes take a global semaphore and then a per-type lock, and hand the JSON to FileUtilities for
 * the temp-file swap. The Task-returning methods do all their work synchronously and return tasks
 * that are already complete.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Threading;
using log4net;
using Newtonsoft.Json;

namespace LanvoTro.UI
{
    public class PreferenceManager
    {
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(PreferenceManager));
        /// <summary>
        /// One writer at a time across all preference types and all PreferenceManager instances,
        /// because the semaphore is static.
        /// </summary>
        private static readonly SemaphoreSlim s_PreferenceFileWriteLock = new SemaphoreSlim(1, 1);
        private static readonly TimeSpan s_LockTimeout = TimeSpan.FromMinutes(2);
        private static string s_LibraryPath;
        private static readonly object s_Mutex = new object();

        /// <summary>
        /// Each closed generic type gets its own static Padlock. Reads and writes of one preference
        /// type therefore wait only on each other, not on other types.
        /// </summary>
        private static class TypedPadlock<TPreference>
        {
            public static object Padlock { get; } = new object();
        }

        public static string LibraryPath
        {
            get
            {
                lock (s_Mutex)
                {
                    return s_LibraryPath;
                }
            }
            set
            {
                lock (s_Mutex)
                {
                    s_LibraryPath = value;
                }
            }
        }

        public Task<T> GetItemPreferenceTask<T>(string customIdentifier = null) where T : BaseModel, new()
        {
            Type theType = typeof(T);

            var filePath = GetUserPreferencesFilePathForType(theType, customIdentifier);
            var fileContents = FileUtilities.GetTextFileContents(filePath, TypedPadlock<T>.Padlock);

            if (string.IsNullOrWhiteSpace(fileContents))
            {
                // A missing or whitespace-only file yields a default-constructed T instead of
                // null.
                return Task.FromResult(new T());
            }

            // The file is parsed on the calling thread; Task.FromResult only wraps the finished
            // value.
            return Task.FromResult(JsonConvert.DeserializeObject<T>(fileContents));
        }

        public T GetItemPreference<T>(string customIdentifier = null) where T : BaseModel, new()
        {
            Type theType = typeof(T);

            var filePath = GetUserPreferencesFilePathForType(theType, customIdentifier);
            var fileContents = FileUtilities.GetTextFileContents(filePath, TypedPadlock<T>.Padlock);

            if (string.IsNullOrWhiteSpace(fileContents))
            {
                return new T();
            }

            return JsonConvert.DeserializeObject<T>(fileContents);
        }

        public Task SaveItemPreferenceTask<T>(T preferences, string customIdentifier = null) where T : BaseModel, new()
        {
            Type theType = typeof(T);

            var filePath = GetUserPreferencesFilePathForType(theType, customIdentifier);
            var json = JsonConvert.SerializeObject(preferences);

            // Waits up to s_LockTimeout (two minutes) through MultiWait. A false result is logged
            // and thrown, so a stuck writer shows up as an error instead of blocking forever.
            if (!s_PreferenceFileWriteLock.MultiWait(s_LockTimeout))
            {
                var msg = $"Deadlock while (async) writing preferences for {typeof(T)} . {customIdentifier}";
                s_Log.Error(msg);
                throw new Exception(msg);
            }

            try
            {
                // The per-type padlock is taken inside FileUtilities, nested within the semaphore;
                // reads take only the padlock.
                FileUtilities.SafelyCreateOrReplaceTextFile(filePath, json, TypedPadlock<T>.Padlock);
            }
            finally
            {
                // Released in finally, so a failed write does not leave every later save waiting
                // out the timeout.
                s_PreferenceFileWriteLock.Release();
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Same steps as SaveItemPreferenceTask, without the task wrapper.
        /// </summary>
        public void SaveItemPreference<T>(T preferences, string customIdentifier = null) where T : BaseModel, new()
        {
            Type theType = typeof(T);

            var filePath = GetUserPreferencesFilePathForType(theType, customIdentifier);
            var json = JsonConvert.SerializeObject(preferences);

            if (!s_PreferenceFileWriteLock.MultiWait(s_LockTimeout))
            {
                var msg = $"Deadlock while writing preferences for {typeof(T)} . {customIdentifier}";
                s_Log.Error(msg);
                throw new Exception(msg);
            }

            try
            {
                FileUtilities.SafelyCreateOrReplaceTextFile(filePath, json, TypedPadlock<T>.Padlock);
            }
            finally
            {
                s_PreferenceFileWriteLock.Release();
            }
        }

        private string GetUserPreferencesFilePathForType(Type theType, string customIdentifier)
        {
            Guard.IsNotNull(LibraryPath, "LibraryPath", "You must set MobileEnvironmentManager.LibraryPath prior to setting/getting preferences.");

            string filename;

            if (!string.IsNullOrEmpty(customIdentifier))
            {
                // Identifiers of up to 128 characters are accepted. An empty or null identifier
                // never gets here and uses the plain type-name file instead.
                Guard.IsWithinInclusiveRange(customIdentifier.Length, 0, 128, "customIdentifier must be within reasonable size");
                // Encoding keeps the raw identifier text out of the file name, and '=' padding is
                // replaced with '_'.
                var customIdentifierBase64 = customIdentifier.Base64EncodeToString().Replace("=", "_");
                filename = string.Format(CultureInfo.InvariantCulture, "{0}-{1}.json", theType.FullName, customIdentifierBase64);
            }
            else
            {
                filename = string.Format(CultureInfo.InvariantCulture, "{0}.json", theType.FullName);
            }

            // Example: a type whose FullName is A.B.Prefs, with no identifier, resolves to
            // LibraryPath/pref/device/A.B.Prefs.json.
            return Path.Combine(LibraryPath, "pref", "device", filename);
        }
    }
}
