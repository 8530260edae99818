namespace BrateRel.Common.Logging {
    /// <summary>
    /// The metadata of one exception, serialized into the log by BaseLogExceptionHandler.
    /// </summary>
    public interface IExceptionWrapper {
    }
}
