/*
 * Counts down by calling onTick with the seconds left, waiting one second after each call.
 */
using System;
using System.Threading.Tasks;

namespace WeldaTix.Model.Helpers.CountDown
{
    public static class SecondCountdown
    {
        public static async Task StartAsync(int seconds, Action<int> onTick)
        {
            // For 3 the ticks are 3, 2, 1, and the task ends about three seconds later; zero or a
            // negative value completes at once with no ticks.
            for (int i = seconds; i > 0; i--)
            {
                onTick(i);
                await Task.Delay(1_000); // 1 sec
            }
        }
    }
}
