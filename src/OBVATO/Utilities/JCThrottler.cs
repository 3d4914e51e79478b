/*
 * Limits how often queued actions start, so that at most maxActions may begin within any maxPeriod
 * window. Queue takes an action slot asynchronously, then blocks for a period slot, runs the
 * action and frees the action slot, while the period slot comes back on a timer. With
 * skip-to-latest, one extra action slot lets a call wait behind the others, and a call that finds
 * every action slot held drops its action.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OBVATO.Utilities
{
    public class JCThrottler
    {
        private readonly bool m_SkipToLatestAction;
        private readonly int m_TrottleActionsMaxCount;
        private readonly TimeSpan m_MaxPeriod;
        private readonly SemaphoreSlim m_ThrottleActions;
        private readonly SemaphoreSlim m_ThrottlePeriods;
        private readonly CancellationToken m_GlobalCancellationToken;

        public JCThrottler(int maxActions, TimeSpan maxPeriod, bool skipToLatestAction = true, CancellationToken? globalCancellationToken = null)
        {
            m_TrottleActionsMaxCount = skipToLatestAction ? maxActions + 1 : maxActions;
            m_SkipToLatestAction = skipToLatestAction;
            m_ThrottleActions = new SemaphoreSlim(m_TrottleActionsMaxCount, m_TrottleActionsMaxCount);
            m_ThrottlePeriods = new SemaphoreSlim(maxActions, maxActions);

            m_MaxPeriod = maxPeriod;
            m_GlobalCancellationToken = globalCancellationToken ?? default(CancellationToken);
        }

        public Task Queue(Action action, CancellationToken? cancel = null)
        {
            cancel = cancel ?? m_GlobalCancellationToken;

            return m_ThrottleActions.WaitAsync(cancel.Value).ContinueWith(t =>
            {
                // A cancelled wait never acquired a slot, so nothing is released here.
                if (t.IsCanceled)
                    return;

                try
                {
                    m_ThrottlePeriods.Wait(cancel.Value);

                    if (m_SkipToLatestAction && m_ThrottleActions.CurrentCount == 0)
                    {
                        m_ThrottleActions.Release();
                        m_ThrottlePeriods.Release();
                        return;
                    }

                    // Not awaited: the period slot is returned m_MaxPeriod after the action
                    // starts, however long the action runs.
                    Task.Delay(m_MaxPeriod).ContinueWith(tt =>
                    {
                        m_ThrottlePeriods.Release();
                    });

                    action();
                }
                catch
                {

                }

                m_ThrottleActions.Release();
            });
        }
    }
}
