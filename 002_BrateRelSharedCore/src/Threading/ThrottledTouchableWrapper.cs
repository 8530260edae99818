/*
 * Forwards TouchAsync to the wrapped instance only when more than the minimum interval, 30 seconds
 * by default, has passed since the last forwarded call. Calls inside the window are dropped,
 * message included, and return a completed task.
 */
using BrateRel.Shared.Core.Attributes;
using System;
using System.Threading.Tasks;

namespace BrateRel.Shared.Core.Threading;

public class ThrottledTouchableWrapper : BaseModel, ITouchable
{
    private readonly ITouchable m_Touchable;
    private readonly TimeSpan m_MinimumRateTimeSpan;
    private DateTime m_LastTouchTime;

    public ThrottledTouchableWrapper([NotNull] ITouchable touchable)
        : this(touchable, TimeSpan.FromSeconds(30))
    {
    }

    public ThrottledTouchableWrapper([NotNull] ITouchable touchable, TimeSpan minimumRateTimeSpan)
    {
        Guard.IsNotNull(touchable);
        // Intervals shorter than about a quarter second are rejected.
        Guard.IsGreaterThanOrEqualTo(minimumRateTimeSpan.TotalSeconds, 0.249);

        m_Touchable = touchable;
        m_MinimumRateTimeSpan = minimumRateTimeSpan;
        // Backdating by the interval plus one second makes the first call always pass the check.
        // For example, with 30 seconds, the last touch starts 31 seconds in the past.
        m_LastTouchTime = DateTime.UtcNow.AddSeconds(-1.0D - minimumRateTimeSpan.TotalSeconds);
    }

    public Task TouchAsync(string? message = null)
    {
        DateTime now = DateTime.UtcNow;

        if (now.Subtract(m_LastTouchTime) > m_MinimumRateTimeSpan)
        {
            // The time is recorded before forwarding, so a touch that then fails still opens a new
            // window.
            m_LastTouchTime = now;
            return m_Touchable.TouchAsync(message);
        }

        return Task.CompletedTask;
    }
}
