/*
 * Reads HTTP content as a string without letting failures escape: any exception is logged with its
 * stack and the caller gets an empty string instead, so an empty result may mean either empty
 * content or a failed read.
 */
using System.Net.Http;
using System.Threading.Tasks;
using log4net;

namespace BrateRel.Shared.Core.Http
{
   public static class HttpContentExtensions
   {
      private static readonly ILog s_Log = LogManager.GetLogger( typeof( HttpContentExtensions ) );

      public static async Task<string> SafeReadAsStringAsync( this HttpContent content )
      {
         try
         {
            return await content.ReadAsStringAsync();
         }
         catch ( System.Exception e )
         {
            s_Log.Error( "Unhandled exception reading content as string.", e );

            return "";
         }
      }
   }
}
