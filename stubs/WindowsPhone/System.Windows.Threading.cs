/*
 * Stand-in for Silverlight's System.Windows.Threading: one UI queue with its own clock. BeginInvoke runs
 * the work after the current work; a DispatcherTimer ticks every Interval of that clock. The host moves
 * the clock with real time, a test moves it at once (WindowsPhone.Phone.Advance). An exception from
 * queued work, a tick or a raised event goes to Application.UnhandledException; if no handler marks it
 * handled, it is thrown on and the app ends.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher Current = new Dispatcher();
        static readonly List<(TimeSpan Due, long Order, Action Work)> queue = new List<(TimeSpan, long, Action)>();
        static long order;

        internal static TimeSpan Now { get; private set; }

        public void BeginInvoke(Action a) => Post(TimeSpan.Zero, a);

        internal static void Post(TimeSpan delay, Action work) => queue.Add((Now + delay, order++, work));

        internal static void Clear() => queue.Clear();

        /// <summary>Moves the clock by span, running in order all the work that falls due.</summary>
        internal static void Advance(TimeSpan span)
        {
            TimeSpan end = Now + span;
            while (true)
            {
                var next = queue.Where(w => w.Due <= end).OrderBy(w => w.Due).ThenBy(w => w.Order).FirstOrDefault();
                if (next.Work == null) break;
                queue.Remove(next);
                if (next.Due > Now) Now = next.Due;
                Run(next.Work);
            }
            Now = end;
        }

        internal static void Run(Action work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                var args = new ApplicationUnhandledExceptionEventArgs(e);
                Application.Current?.OnUnhandledException(args);
                if (!args.Handled) throw;
            }
        }
    }

    public class DispatcherTimer
    {
        int run;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            Schedule(run);
        }

        public void Stop() => run++;

        void Schedule(int started) => Dispatcher.Post(Interval, () =>
        {
            if (started != run) return;
            Schedule(started);
            Tick?.Invoke(this, EventArgs.Empty);
        });
    }
}
