// Stand-in for the browser, whose script errors go to standard error, and for the UI thread's queue.
using System.Collections.Concurrent;

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlWindow
    {
        public void Eval(string code) => Console.Error.WriteLine(code);
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();

        public void BeginInvoke(Action action) => this.Queue.Add(action);
    }
}
