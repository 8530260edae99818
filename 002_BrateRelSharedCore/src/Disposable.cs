namespace BrateRel.Shared.Core
{
    /// <summary>
    /// Base of the disposing classes that are not models; the dispose pattern is BaseDisposingModel's.
    /// </summary>
    public abstract class Disposable : BaseDisposingModel
    {
    }
}
