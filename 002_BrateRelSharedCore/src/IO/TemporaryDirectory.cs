/*
 * Creates a uniquely named subdirectory under a given root and deletes it, with everything inside,
 * when disposed. Deletion errors are retried with random pauses and then logged rather than
 * thrown, so disposal does not fail because a file is locked.
 */
using System;
using System.IO;
using System.Threading;
using log4net;
using Newtonsoft.Json;

namespace BrateRel.Shared.Core.IO
{
   public class TemporaryDirectory : Disposable
   {
      private static readonly ILog s_Log = LogManager.GetLogger( typeof( TemporaryDirectory ) );

      public TemporaryDirectory( string rootPath )
      {
         Guard.IsNotNullOrWhiteSpace( rootPath, nameof( rootPath ) );

         // The random base-32 name gives each instance its own directory, even when many share one
         // root.
         rootPath = Path.Combine( rootPath, "T_" + GuidGenerator.ConvertToBase32( Guid.NewGuid() ) );

         // The path is stored with a trailing separator so that callers can append a file name
         // directly.
         if ( !Equals( rootPath[rootPath.Length - 1], Path.DirectorySeparatorChar ) )
            rootPath += Path.DirectorySeparatorChar;

         if ( !System.IO.Directory.Exists( rootPath ) )
            System.IO.Directory.CreateDirectory( rootPath );

         Directory = new DirectoryInfo( rootPath );
         TemporaryPath = rootPath;

         s_Log.DebugFormat( "Created temporary directory:{0}", rootPath );
      }

      public string TemporaryPath { get; }

      [JsonIgnore]
      public DirectoryInfo Directory { get; }

      /// <summary>
      /// Failures during the purge are logged and swallowed, so a directory may remain on disk
      /// after disposal.
      /// </summary>
      protected override void DisposeManagedResources()
      {
         var directory = Directory;

         if ( directory == null )
            return;

         try
         {
            PurgeDirectory( directory );
         }
         catch ( Exception ex )
         {
            s_Log.Error( "Failed to remove temporary directory " + TemporaryPath + " due to an exception.", ex );
         }
      }

      /// <summary>
      /// Files are deleted first, then subdirectories are purged recursively, and the directory
      /// itself is deleted last, once it is empty.
      /// </summary>
      private static void PurgeDirectory( DirectoryInfo directory )
      {
         // DirectoryInfo caches its state, so it is refreshed before Exists is read.
         directory.Refresh();

         if ( directory.Exists )
         {
            directory.EnumerateFiles().ForEach( SafeDeleteFileSystemInfo );
            directory.EnumerateDirectories().ForEach( PurgeDirectory );

            SafeDeleteFileSystemInfo( directory );
         }
      }

      private static void SafeDeleteFileSystemInfo( FileSystemInfo fileSystemInfo )
      {
         var retryCount = 0;

         // The loop makes at most ten delete attempts and ends early once the item no longer
         // exists.
         while ( fileSystemInfo.Exists && retryCount < 10 )
         {
            try
            {
               fileSystemInfo.Delete();
               break;
            }
            catch ( Exception )
            {
               ++retryCount;

               if ( retryCount > 10 )
                  throw;

               Thread.Sleep( GetRandomDelayValue() );

               // The item is refreshed after each pause so that the Exists check sees whether
               // another process removed it.
               fileSystemInfo.Refresh();
            }
         }
      }

      private static int GetRandomDelayValue()
      {
         // The upper bound of Next is exclusive, so the delay is from 64 to 500 ms inclusive.
         return new Random().Next( 64, 500 + 1 );
      }
   }
}
