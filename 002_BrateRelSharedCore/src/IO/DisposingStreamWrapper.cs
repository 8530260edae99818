/*
 * Turns any readable stream into one that can seek, and ties extra cleanup to the stream's
 * lifetime. A stream that can already seek is returned unchanged. A short stream of known length
 * is copied into memory. Otherwise the stream is spooled to a file in a fresh temporary directory,
 * and the file is reopened inside a wrapper that deletes the directory when the wrapper is
 * disposed. In every branch but the first, the caller's stream is consumed and disposed, so the
 * caller must use only the returned stream afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BrateRel.Shared.Core.Attributes;
using log4net;

namespace BrateRel.Shared.Core.IO
{
   public class DisposingStreamWrapper : Stream
   {
      private static readonly ILog s_Log = LogManager.GetLogger( typeof( DisposingStreamWrapper ) );
      /// <summary>
      /// Objects disposed after the wrapped stream, in the order they were registered.
      /// </summary>
      private readonly List<IDisposable> m_Disposables;

      private readonly Stream m_WrappedStream;
      /// <summary>
      /// Set on the first dispose so that repeated Dispose calls do nothing.
      /// </summary>
      private bool m_IsDisposed;

      public DisposingStreamWrapper( Stream wrappedSteam )
      {
         Guard.IsNotNull( wrappedSteam, nameof( wrappedSteam ) );

         m_WrappedStream = wrappedSteam;
         m_Disposables = new List<IDisposable>( 4 );
      }

      /// <summary>
      /// Ownership of the object passes to the wrapper, which disposes it when the wrapper itself
      /// is disposed.
      /// </summary>
      public void RegisterDisposable( [NotNull] IDisposable toDispose )
      {
         Guard.IsNotNull( toDispose, nameof( toDispose ) );

         m_Disposables.Add( toDispose );
      }

      /// <summary>
      /// The memory branch is chosen only when a length is supplied and is at most the threshold.
      /// For example, a length of 1000 with a threshold of 4096 is copied to memory, while a null
      /// length or a length of 5000 goes to a temporary file under tempFileSystemPath.
      /// </summary>
      public static Stream GetSeekableStream( [NotNull] Stream startingStream, long fileSizeThreshold, [NotNull] string tempFileSystemPath, long? streamLength = null )
      {
         Stream toReturn;

         // A seekable input is handed back as is and is not disposed; the caller still owns it.
         if ( startingStream.CanSeek )
         {
            toReturn = startingStream;
         }
         else if ( streamLength.HasValue && streamLength.Value <= fileSizeThreshold )
         {
            MemoryStream memoryStream = null;

            try
            {
               memoryStream = new MemoryStream();
               try
               {
                  startingStream.CopyTo( memoryStream );
                  startingStream.Flush();
               }
               finally
               {
                  DisposableHelper.SafeDispose( s_Log, startingStream );
                  // Clearing the local after the finally has disposed the stream keeps the outer
                  // catch from disposing it a second time.
                  startingStream = null;
               }

               // The copy leaves the position at the end, so it is rewound before the stream is
               // returned.
               memoryStream.Seek( 0, SeekOrigin.Begin );

               toReturn = memoryStream;
            }
            catch
            {
               // If the MemoryStream constructor itself fails, startingStream is still set and is
               // disposed here; after the copy step it is already null.
               DisposableHelper.SafeDispose( s_Log, memoryStream );
               DisposableHelper.SafeDispose( s_Log, startingStream );

               throw;
            }
         }
         else
         {
            TemporaryDirectory tempDirectory = null;
            FileStream fileStream = null;

            try
            {
               // Each call gets its own uniquely named directory, and the GUID file name inside it
               // cannot clash either.
               tempDirectory = new TemporaryDirectory( tempFileSystemPath );

               var fileName = Path.Combine( tempDirectory.TemporaryPath, Guid.NewGuid().ToString() );

               // The writable handle is closed before the file is reopened for reading, so the
               // data is flushed and the file is not held open for writing.
               using ( fileStream = File.Create( fileName ) )
               {
                  try
                  {
                     startingStream.CopyTo( fileStream );
                     startingStream.Flush();
                  }
                  finally
                  {
                     DisposableHelper.SafeDispose( s_Log, startingStream );
                     startingStream = null;
                  }
               }

               fileStream = File.OpenRead( fileName );
               // The wrapper now owns both the read handle and the directory, and disposing it
               // releases both.
               toReturn = new DisposingStreamWrapper( fileStream );
               ( (DisposingStreamWrapper)toReturn ).RegisterDisposable( tempDirectory );
            }
            catch
            {
               // fileStream may already have been closed by the using block; the handle that must
               // still be closed here is the one from File.OpenRead.
               DisposableHelper.SafeDispose( s_Log, fileStream );
               DisposableHelper.SafeDispose( s_Log, tempDirectory );
               DisposableHelper.SafeDispose( s_Log, startingStream );

               throw;
            }
         }

         return toReturn;
      }

      /// <summary>
      /// Follows the same branch and ownership rules as GetSeekableStream, but copies and flushes
      /// asynchronously.
      /// </summary>
      public static async Task<Stream> GetSeekableStreamAsync( [NotNull] Stream startingStream, long fileSizeThreshold, [NotNull] string tempFileSystemPath, long? streamLength = null )
      {
         Stream toReturn;

         if ( startingStream.CanSeek )
         {
            toReturn = startingStream;
         }
         else if ( streamLength.HasValue && streamLength.Value <= fileSizeThreshold )
         {
            MemoryStream memoryStream = null;

            try
            {
               memoryStream = new MemoryStream();
               try
               {
                  await startingStream.CopyToAsync( memoryStream );
                  await startingStream.FlushAsync();
               }
               finally
               {
                  DisposableHelper.SafeDispose( s_Log, startingStream );
                  startingStream = null;
               }

               // Rewinds after the copy so the caller reads from the first byte.
               memoryStream.Seek( 0, SeekOrigin.Begin );

               toReturn = memoryStream;
            }
            catch
            {
               DisposableHelper.SafeDispose( s_Log, memoryStream );
               DisposableHelper.SafeDispose( s_Log, startingStream );

               throw;
            }
         }
         else
         {
            TemporaryDirectory tempDirectory = null;
            FileStream fileStream = null;

            try
            {
               // The temporary directory is owned by the returned wrapper, or disposed in the
               // catch if any step fails.
               tempDirectory = new TemporaryDirectory( tempFileSystemPath );

               var fileName = Path.Combine( tempDirectory.TemporaryPath, Guid.NewGuid().ToString() );

               using ( fileStream = File.Create( fileName ) )
               {
                  try
                  {
                     await startingStream.CopyToAsync( fileStream );
                     await startingStream.FlushAsync();
                  }
                  finally
                  {
                     DisposableHelper.SafeDispose( s_Log, startingStream );
                     startingStream = null;
                  }
               }

               fileStream = File.OpenRead( fileName );
               toReturn = new DisposingStreamWrapper( fileStream );
               ( (DisposingStreamWrapper)toReturn ).RegisterDisposable( tempDirectory );
            }
            catch
            {
               DisposableHelper.SafeDispose( s_Log, fileStream );
               DisposableHelper.SafeDispose( s_Log, tempDirectory );
               DisposableHelper.SafeDispose( s_Log, startingStream );

               throw;
            }
         }

         return toReturn;
      }

      /// <summary>
      /// Every Stream member below forwards to the wrapped stream, so position, length and
      /// capabilities are those of the inner stream.
      /// </summary>
      public override void Flush()
      {
         m_WrappedStream.Flush();
      }

      public override long Seek( long offset, SeekOrigin origin )
      {
         return m_WrappedStream.Seek( offset, origin );
      }

      public override void SetLength( long value )
      {
         m_WrappedStream.SetLength( value );
      }

      public override int Read( byte[] buffer, int offset, int count )
      {
         return m_WrappedStream.Read( buffer, offset, count );
      }

      public override void Write( byte[] buffer, int offset, int count )
      {
         m_WrappedStream.Write( buffer, offset, count );
      }

      public override bool CanRead => m_WrappedStream.CanRead;
      public override bool CanSeek => m_WrappedStream.CanSeek;
      public override bool CanWrite => m_WrappedStream.CanWrite;
      public override long Length => m_WrappedStream.Length;

      public override long Position
      {
         get => m_WrappedStream.Position;
         set => m_WrappedStream.Position = value;
      }

      /// <summary>
      /// The disposing flag is ignored, so cleanup runs the same way whether it is reached from
      /// Dispose or from a finalizer.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if ( m_IsDisposed )
            return;

         m_IsDisposed = true;

         // The wrapped stream is closed before the registered objects so that the temporary file
         // is no longer held open when its directory is purged.
         DisposableHelper.SafeDispose( s_Log, m_WrappedStream );

         foreach ( var disposable in m_Disposables )
         {
            try
            {
               disposable.Dispose();
            }
            catch ( Exception e )
            {
               // A failure on one registered object is logged and does not stop the rest from
               // being disposed.
               s_Log.Warn( $"Failed to dispose:{disposable.GetType()}. ", e );
            }
         }

         m_Disposables.Clear();
      }
   }
}
