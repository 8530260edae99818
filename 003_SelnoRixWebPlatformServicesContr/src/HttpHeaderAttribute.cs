using System;

using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace SelnoRix.WebPlatform.Services.Contracts
{
    /// <summary>
    /// An attribute for indicate that a property (which should be a string) should be set as
    /// an HTTP request message header.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class HttpHeaderAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpHeaderAttribute"/> class.
        /// </summary>
        /// <param name="name">The name of the HTTP header.</param>
        public HttpHeaderAttribute([NotNull] string name)
        {
            //
            // Validate input
            //
            Guard.IsNotNullOrWhiteSpace(name, nameof(name));
            //
            // Set the header name
            //
            Name = name;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }
    }
}
