/*
 * Wraps a storyboard run in a task that completes when its Completed event fires, so callers can
 * await an animation.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media.Animation;

namespace OBVATO.Utilities.Extensions
{
    public static class StoryboardExtensions
    {
        public static Task BeginAsync(this Storyboard storyboard)
        {
            var tcs = new TaskCompletionSource<bool>();
            if (storyboard == null)
            {
                // A null storyboard yields a faulted task instead of throwing.
                tcs.SetException(new ArgumentNullException());
            }
            else
            {
                EventHandler onComplete = null;
                onComplete = (s, e) =>
                {
                    // Detaching first means a later Begin on the same storyboard cannot call
                    // SetResult again on a finished task, which would throw.
                    storyboard.Completed -= onComplete;
                    tcs.SetResult(true);
                };
                storyboard.Completed += onComplete;
                storyboard.Begin();
            }
            return tcs.Task;
        }

    }
}
