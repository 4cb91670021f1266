using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ElvoVel.Tests
{
    /// <summary>
    /// Runs frmMain as Program.Main does, on an STA thread with its message loop, and lets a
    /// test reach its controls, click them and answer its message boxes. All windows of a run use
    /// one thread, one after another: Mono posts every window's async continuations to the thread
    /// that first ran one, so that thread must live as long as the run.
    /// </summary>
    public sealed class AppWindow : IDisposable
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        static readonly BlockingCollection<Action> _windows = new BlockingCollection<Action>();
        static readonly Thread _thread = startThread();
        public frmMain Form;
        readonly ManualResetEventSlim _closed = new ManualResetEventSlim();

        public AppWindow(bool waitForShown = true)
        {
            var shown = new ManualResetEventSlim();
            var loaded = new ManualResetEventSlim();
            _windows.Add(() =>
            {
                Form = new frmMain();
                Form.Load += (s, e) => loaded.Set();
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
                _closed.Set();
            });
            loaded.Wait(30000);
            if (waitForShown) shown.Wait(30000);
        }

        static Thread startThread()
        {
            var thread = new Thread(() => { foreach (var window in _windows.GetConsumingEnumerable()) window(); });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        /// <summary>Sets the app's saved settings (Properties.Settings.Default) and saves them.</summary>
        public static void SaveSettings(string customerId, string apiKey, string port = null, bool miles = false)
        {
            var settings = typeof(frmMain).Assembly.GetType("ElvoVel.Properties.Settings").GetProperty("Default").GetValue(null);
            settings.GetType().GetProperty("IdCustomer").SetValue(settings, customerId);
            settings.GetType().GetProperty("APIKey").SetValue(settings, apiKey);
            settings.GetType().GetProperty("Port").SetValue(settings, port ?? "");
            settings.GetType().GetProperty("DistanceInMiles").SetValue(settings, miles);
            settings.GetType().GetMethod("Save").Invoke(settings, null);
        }

        public T Get<T>(string name) => (T)typeof(frmMain).GetField(name, Any).GetValue(Form);

        public T OnUI<T>(Func<T> func) => (T)Form.Invoke(func);

        public void OnUI(Action action) => Form.Invoke(action);

        public void Click(string button) => OnUI(() => Get<Button>(button).PerformClick());

        public string Text(string control) => OnUI(() => Get<Control>(control).Text);

        /// <summary>Waits until the control's text holds the given text; returns the text.</summary>
        public string WaitFor(string control, string contains, int timeoutMs = 20000)
        {
            string text = null;
            for (var end = DateTime.Now.AddMilliseconds(timeoutMs); DateTime.Now < end; Thread.Sleep(100))
            {
                text = Text(control);
                if (text.Contains(contains)) return text;
            }
            throw new TimeoutException($"'{contains}' not in {control}: {text}");
        }

        /// <summary>
        /// Waits for a message box (or any other dialog) over the window, clicks the button with
        /// the given text and returns the box's message.
        /// </summary>
        public string Answer(string button = "OK", int timeoutMs = 20000)
        {
            for (var end = DateTime.Now.AddMilliseconds(timeoutMs); DateTime.Now < end; Thread.Sleep(100))
            {
                var dialog = OnUI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible));
                if (dialog != null)
                {
                    var message = OnUI(() => (string)dialog.GetType().GetField("msgbox_text", Any)?.GetValue(dialog) ?? dialog.Text);
                    OnUI(() => dialog.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick());
                    return message;
                }
            }
            throw new TimeoutException("No dialog was shown.");
        }

        public void Dispose()
        {
            try { OnUI(() => Form.Close()); } catch (Exception) { }
            _closed.Wait(5000);
        }
    }
}
