using System;
using BrateRel.Shared.Core;
using Xunit;

namespace LanvoTro.Tests.Core
{
    public class GuardTests
    {
        [Fact]
        public void IsNotNull_names_the_argument_it_was_given()
        {
            string missing = null;

            var error = Assert.Throws<ArgumentNullException>(() => Guard.IsNotNull(missing));

            Assert.Equal(nameof(missing), error.ParamName);
        }
    }
}
