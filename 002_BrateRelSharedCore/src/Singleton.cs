namespace BrateRel.Shared.Core
{
    /// <summary>
    /// A Singleton like class that allows access to a single instance of the requested class type.
    /// It is a static object and can have state, although caution should be take to make sure the
    /// state is safe throughout the application (e.g. done with a thread-safe object, etc.)
    /// </summary>
    /// <typeparam name="T">The Singleton type.</typeparam>
    public static class Singleton<T> where T : class, new()
    {
        /// <summary>
        /// Gets the single instance of type T.
        /// </summary>
        /// <value>
        /// The object instance.
        /// </value>
        public static T Instance { get; } = new T();
    }
}
