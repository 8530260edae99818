/*
 * Exception carrying the HTTP status code of a failed response; the HTTP manager throws it for
 * non-success statuses.
 */
using JetBrains.Annotations;
using System;
using System.Net;

namespace BrateRel.Shared.Web.SelnoRix
{
    [PublicAPI]
    [Serializable]
    public class SelnoRixErrorResponseException : Exception
    {
        public HttpStatusCode StatusCode { get; private set; }

        public SelnoRixErrorResponseException(string message, HttpStatusCode statusCode) : base(message)
        {
            StatusCode = statusCode;
        }
    }
}
