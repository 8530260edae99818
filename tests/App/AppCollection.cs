using Xunit;

namespace LanvoTro.Tests.App
{
    /// <summary>
    /// The app keeps its settings, its MAUI application and the platform set-up in static state, so
    /// the tests that run it take turns.
    /// </summary>
    [CollectionDefinition(NAME, DisableParallelization = true)]
    public class AppCollection
    {
        public const string NAME = "App";
    }
}
