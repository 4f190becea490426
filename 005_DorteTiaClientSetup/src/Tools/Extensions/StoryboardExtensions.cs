/*
 * Lets callers await a Storyboard through a task that completes on its Completed event or faults
 * at once for a null storyboard.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media.Animation;

namespace DorteTia.ClientSetup.Tools.Extensions
{
    public static class StoryboardExtensions
    {
        public static Task BeginAsync(this Storyboard storyboard)
        {
            var tcs = new TaskCompletionSource<bool>();
            if (storyboard is null)
            {
                tcs.SetException(new ArgumentNullException());
                return tcs.Task;
            }

            void ct(object s, EventArgs e)
            {
                // Detaches before completing, so a later run of the same storyboard cannot call
                // SetResult twice.
                storyboard.Completed -= ct;
                tcs.SetResult(true);
            }

            storyboard.Completed += ct;
            storyboard.Begin();
            return tcs.Task;
        }    
    }
}
