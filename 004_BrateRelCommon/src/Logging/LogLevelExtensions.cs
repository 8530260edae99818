/*
 * Returns whichever LogLevel has the larger underlying integer, or left when the two are equal.
 */
namespace BrateRel.Common.Logging
{
    public static class LogLevelExtensions
    {
        public static LogLevel MaxLevel(this LogLevel left, LogLevel right)
        {
            if (left == right) return left;
            var leftNum = (int)left;
            var rightNum = (int)right;
            return (leftNum > rightNum) ? left : right;
        }
    }
}
