/*
 * Drives a window through redirected console streams so a test can talk to its page in JSON lines.
 * The constructor swaps Console.In for a reader that blocks on the toPage queue and Console.Out
 * for a writer that parses each complete JSON line into fromPage, then runs the form on an STA
 * thread. Call numbers each request and scans fromPage for the bridgeReply with the same id, while
 * Event scans for a named bridgeEvent. Lines that do not match are taken and dropped. Console
 * redirection is process-wide, so two harnesses alive at once would share the same streams.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using PriroNia;

namespace PriroNia.Tests
{
    /// <summary>
    /// Runs the program's window on its own thread with the page replaced as the WebView stand-in
    /// replaces it: lines written here arrive as the page's window.external.notify messages, and
    /// every script call the program makes comes back as a parsed line.
    /// </summary>
    public sealed class PageHarness : IDisposable
    {
        /// <summary>
        /// Completed in Dispose, which makes a blocked ReadLine return null.
        /// </summary>
        private readonly BlockingCollection<string> toPage = new BlockingCollection<string>();
        private readonly BlockingCollection<JObject> fromPage = new BlockingCollection<JObject>();
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the real output from
        /// before the redirect.
        /// </summary>
        private readonly TextWriter oldOut = Console.Out;
        private readonly Thread thread;
        private int nextId = 1;
        /// <summary>
        /// Stays null when starting through Program.Main, which Dispose treats like MainForm.
        /// </summary>
        private Form form;

        /// <summary>
        /// Starts the program as Program.Main does, or its MainForm alone, or the given form.
        /// </summary>
        public PageHarness(bool throughProgramMain = false, Func<Form> createForm = null)
        {
            // Redirected before the thread starts, so the program's first read and write already
            // go through the queues.
            Console.SetIn(new FeedReader(toPage));
            Console.SetOut(new LineWriter(fromPage));
            thread = new Thread(() =>
            {
                if (throughProgramMain)
                {
                    typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
                }
                else
                {
                    form = createForm == null ? new MainForm() : createForm();
                    Application.Run(form);
                }
            });
            // WinForms and the WebView control need a single-threaded apartment, and it must be
            // set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public bool Exited(int milliseconds)
        {
            return thread.Join(milliseconds);
        }

        public void Send(string line)
        {
            toPage.Add(line);
        }

        /// <summary>Calls a handler the way index.html does and returns the reply.</summary>
        public JObject Call(string handler, object args = null)
        {
            int id = nextId++;
            // Serialized without indentation so the request is one line; the first
            // Call("getCurrentPage") sends {"handler":"getCurrentPage","args":{},"id":1}.
            Send(new JObject { ["handler"] = handler, ["args"] = args == null ? new JObject() : JObject.FromObject(args), ["id"] = id }.ToString(Newtonsoft.Json.Formatting.None));
            // A reply is a script call whose first argument is a JSON string holding the id; Next
            // returns that parsed string, not the outer line.
            return Next(m => (string)m["function"] == "bridgeReply" && (int)Message(m)["id"] == id);
        }

        /// <summary>Waits for an event sent to the page and returns its message.</summary>
        public JObject Event(string name, int milliseconds = 20000)
        {
            return Next(m => (string)m["function"] == "bridgeEvent" && (string)Message(m)["event"] == name, milliseconds);
        }

        public JObject Next(Func<JObject, bool> wanted, int milliseconds = 20000)
        {
            JObject line;
            var deadline = DateTime.Now.AddMilliseconds(milliseconds);
            // The remaining time is recomputed each pass and clamped at zero, so skipped lines do
            // not extend the wait; with 2000 ms and no match, null comes back after about two
            // seconds.
            while (fromPage.TryTake(out line, Math.Max(0, (int)(deadline - DateTime.Now).TotalMilliseconds)))
            {
                if (wanted(line))
                {
                    return Message(line);
                }
            }
            return null;
        }

        private static JObject Message(JObject line)
        {
            return JObject.Parse((string)line["args"][0]);
        }

        public void Dispose()
        {
            if (!thread.Join(0))
            {
                // The program's window is closed through its page's operateWindow handler; other
                // forms are closed on their own thread with BeginInvoke.
                if (form == null || form is MainForm)
                {
                    Send("{\"handler\":\"operateWindow\",\"args\":{\"action\":\"Close\"}}");
                }
                else
                {
                    form.BeginInvoke(new Action(form.Close));
                }
                // Waits at most 20 seconds; the console is restored afterwards whether or not the
                // thread ended.
                thread.Join(20000);
            }
            // The page's input ends here; the next window reads its own.
            Console.SetIn(TextReader.Null);
            toPage.CompleteAdding();
            Console.SetOut(oldOut);
        }

        private class FeedReader : TextReader
        {
            private readonly BlockingCollection<string> lines;

            public FeedReader(BlockingCollection<string> lines)
            {
                this.lines = lines;
            }

            public override string ReadLine()
            {
                string line;
                // Returns null once the queue is completed and empty, which ends the program's
                // input.
                return lines.TryTake(out line, Timeout.Infinite) ? line : null;
            }
        }

        private class LineWriter : TextWriter
        {
            private readonly BlockingCollection<JObject> lines;
            private readonly StringBuilder pending = new StringBuilder();

            public LineWriter(BlockingCollection<JObject> lines)
            {
                this.lines = lines;
            }

            public override Encoding Encoding => Encoding.UTF8;

            /// <summary>
            /// Only Write(char) is overridden; the base TextWriter routes the other Write overloads
            /// through it one character at a time.
            /// </summary>
            public override void Write(char value)
            {
                // Locking keeps a line's characters and its parse together if writes come from
                // several threads.
                lock (pending)
                {
                    if (value != '\n')
                    {
                        pending.Append(value);
                        return;
                    }
                    // Trim removes a trailing carriage return; lines not starting with a brace are
                    // discarded.
                    var text = pending.ToString().Trim();
                    pending.Clear();
                    if (text.StartsWith("{"))
                    {
                        lines.Add(JObject.Parse(text));
                    }
                }
            }
        }
    }
}
