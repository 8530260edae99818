/*
 * Pairs a readable stream with a file name that must have an extension, plus an optional
 * description and length. The object owns the stream and disposes it with itself, unless
 * StreamWasHandedOff was called first; in that case it only drops its reference and leaves closing
 * the stream to whoever took it over. The stream is excluded from JSON, so only the name,
 * description and length serialize.
 */
using System.IO;
using BrateRel.Shared.Core.Attributes;
using log4net;
using Newtonsoft.Json;

namespace BrateRel.Shared.Core.IO
{
   public class NamedStreamData : BaseDisposingModel
   {
      private static readonly ILog s_Log = LogManager.GetLogger( typeof( NamedStreamData ) );
      private bool m_WasStreamHandedOff;
      private long? m_OriginalLength;

      public NamedStreamData( [NotNull] Stream stream, [NotNull] string fileName )
         : this( stream, fileName, null )
      {
      }

      /// <summary>
      /// originalLength can be given for streams that cannot report their own length.
      /// </summary>
      public NamedStreamData( [NotNull] Stream stream, [NotNull] string fileName, long? originalLength )
      {
         Guard.IsNotNull( stream, nameof( stream ) );
         Guard.IsTrue( stream.CanRead, "stream.CanRead" );

         Guard.IsNotNullOrWhiteSpace( fileName, nameof( fileName ) );
         Guard.IsTrue( Path.HasExtension( fileName ), "The file name must include the file extension." );

         Stream = stream;
         FileName = fileName;
         m_OriginalLength = originalLength;
         m_WasStreamHandedOff = false;
      }

      [JsonIgnore]
      public Stream Stream { get; private set; }

      public string FileName { get; }

      public string Description { get; set; }

      /// <summary>
      /// An explicit length wins. Otherwise a seekable stream's Length is read and cached. A
      /// non-seekable stream with no supplied length gives null, and that null is not cached, so
      /// the check runs again on the next call.
      /// </summary>
      public long? OriginalLength
      {
         get
         {
            if ( m_OriginalLength != null )
               return m_OriginalLength.Value;

            if ( Stream.CanSeek )
            {
               m_OriginalLength = Stream.Length;
               return Stream.Length;
            }

            return null;
         }
      }

      /// <summary>
      /// Call this once another owner is responsible for the stream; after that, disposal no longer
      /// closes it.
      /// </summary>
      public void StreamWasHandedOff()
      {
         Guard.IsNotDisposed( this );

         m_WasStreamHandedOff = true;
      }

      protected override void DisposeManagedResources()
      {
         if ( !m_WasStreamHandedOff )
         {
            SafeDispose( s_Log, Stream );
         }

         // The reference is cleared in both cases, so Stream is null after disposal.
         Stream = null;
      }
   }
}
