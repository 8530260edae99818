/*
 * Type tests on exceptions, each true for the named type or any type derived from it, so a
 * TaskCanceledException passes IsOperationCanceledException.
 */
using System;
using System.Threading;

namespace BrateRel.Shared.Core
{
    public static class CoreExceptionExtensions
    {
        public static bool IsOperationCanceledException(this Exception exception) => exception is OperationCanceledException;

        public static bool IsOperationCanceledOrObjectDisposedException(this Exception exception) =>
            exception is OperationCanceledException || exception is ObjectDisposedException;

        public static bool IsLockRecursionException(this Exception exception) => exception is LockRecursionException;
    }
}
