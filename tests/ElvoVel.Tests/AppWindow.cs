using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ElvoVel.Tests
{
    /// <summary>
    /// Runs the app as its users start it, through Program.Main (so that it is the entry assembly,
    /// as the app's update check expects), with its message loop, and lets a test reach its
    /// controls, click them and answer its message boxes. All windows of a test run take turns on
    /// one STA thread, as Mono's Windows Forms (X11) expects a process to have one UI thread: its
    /// quit messages and the continuations of awaits go to the thread of the first window.
    /// </summary>
    public sealed class AppWindow : IDisposable
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();
        static readonly Thread uiThread = startUiThread();
        public frmMain Form;
        readonly ManualResetEventSlim _ended = new ManualResetEventSlim();

        static Control uiControl; // made on that thread: where a quit message for its loop goes

        static Thread startUiThread()
        {
            var thread = new Thread(() =>
            {
                uiControl = new Control();
                uiControl.CreateControl();
                foreach (var work in uiWork.GetConsumingEnumerable()) work();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        public AppWindow(bool waitForShown = true)
        {
            uiWork.Add(() =>
            {
                try { AppDomain.CurrentDomain.ExecuteAssembly(typeof(frmMain).Assembly.Location); }
                finally { _ended.Set(); }
            });
            for (var end = DateTime.Now.AddSeconds(30); Form == null && DateTime.Now < end; Thread.Sleep(50))
                try { Form = Application.OpenForms.OfType<frmMain>().LastOrDefault(f => f.IsHandleCreated && !f.IsDisposed); }
                catch (InvalidOperationException) { } // the list changed while read
            WaitUntil(() => Form.Text.StartsWith("ElvoVel (v"), 30000); // the end of frmMain_Load
            if (waitForShown) WaitUntil(() => Form.Visible, 30000);
        }

        static object settings => typeof(frmMain).Assembly.GetType("ElvoVel.Properties.Settings").GetProperty("Default").GetValue(null);

        /// <summary>Sets the app's saved settings (Properties.Settings.Default) and saves them.</summary>
        public static void SaveSettings(string customerId, string apiKey, string port = null, bool miles = false)
        {
            var settings = AppWindow.settings;
            settings.GetType().GetProperty("IdCustomer").SetValue(settings, customerId);
            settings.GetType().GetProperty("APIKey").SetValue(settings, apiKey);
            settings.GetType().GetProperty("Port").SetValue(settings, port ?? "");
            settings.GetType().GetProperty("DistanceInMiles").SetValue(settings, miles);
            settings.GetType().GetMethod("Save").Invoke(settings, null);
        }

        /// <summary>Reads the saved settings again from their file, as the next start of the app does.</summary>
        public static void ReloadSettings() => settings.GetType().GetMethod("Reload").Invoke(settings, null);

        public static string Setting(string name) => Convert.ToString(settings.GetType().GetProperty(name).GetValue(settings));

        public T Get<T>(string name) => (T)typeof(frmMain).GetField(name, Any).GetValue(Form);

        public T OnUI<T>(Func<T> func) => (T)onUI(func);

        public void OnUI(Action action) => onUI(action);

        /// <summary>Runs the work on the window's thread; fails, rather than waits for ever, when that thread does not run it.</summary>
        object onUI(Delegate work)
        {
            if (!Form.InvokeRequired) return work.DynamicInvoke();  // called from work already on that thread
            var call = Form.BeginInvoke(work);
            if (!call.AsyncWaitHandle.WaitOne(60000)) throw new TimeoutException("The window's thread did not run the call.");
            return Form.EndInvoke(call);
        }

        /// <summary>
        /// Clicks a button or radio button as the user does, without waiting for what the click
        /// shows (a message box would block until answered).
        /// </summary>
        public void Click(string control) =>
            Form.BeginInvoke((Action)(() => { var c = Get<Control>(control); c.GetType().GetMethod("PerformClick").Invoke(c, null); }));

        /// <summary>Clicks an item of a context menu (ItemClicked, as a click with the mouse raises it).</summary>
        public void ClickMenu(string menu, string item) => OnUI(() =>
        {
            var strip = Get<ContextMenuStrip>(menu);
            typeof(ToolStrip).GetMethod("OnItemClicked", Any).Invoke(strip, new object[] { new ToolStripItemClickedEventArgs(strip.Items[item]) });
        });

        public string Text(string control) => OnUI(() => Get<Control>(control).Text);

        /// <summary>Waits until the condition, evaluated on the window's thread, holds.</summary>
        public void WaitUntil(Func<bool> ready, int timeoutMs = 20000)
        {
            for (var end = DateTime.Now.AddMilliseconds(timeoutMs); DateTime.Now < end; Thread.Sleep(100))
                if (OnUI(ready)) return;
            throw new TimeoutException("The window did not reach the expected state. Open dialog: " +
                OnUI(() => Application.OpenForms.Cast<Form>().Where(f => f.Modal).Select(f => (string)f.GetType().GetField("msgbox_text", Any)?.GetValue(f) ?? f.Text).FirstOrDefault()));
        }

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
        /// Waits for a message box (or any other dialog) over the window, lets fill set its
        /// fields, clicks the button with the given text and returns the box's message.
        /// </summary>
        public string Answer(string button = "OK", Action<Form> fill = null, int timeoutMs = 20000)
        {
            for (var end = DateTime.Now.AddMilliseconds(timeoutMs); DateTime.Now < end; Thread.Sleep(100))
            {
                var dialog = OnUI(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible));
                if (dialog != null)
                {
                    var message = OnUI(() => (string)dialog.GetType().GetField("msgbox_text", Any)?.GetValue(dialog) ?? dialog.Text);
                    OnUI(() => fill?.Invoke(dialog));
                    OnUI(() => dialog.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick());
                    return message;
                }
            }
            throw new TimeoutException("No dialog was shown.");
        }

        /// <summary>True when the window is closed within the time.</summary>
        public bool Closed(int timeoutMs = 10000)
        {
            for (var end = DateTime.Now.AddMilliseconds(timeoutMs); DateTime.Now < end; Thread.Sleep(100))
                if (Form.IsDisposed) return true;
            return false;
        }

        public void Dispose()
        {
            // First the dialogs a failed test left open, then the window.
            try { OnUI(() => { foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().ToArray()) dialog.Close(); }); } catch (Exception) { }
            try { OnUI(() => Form.Close()); } catch (Exception) { }
            // Mono at times posts the quit message of a closed main form to its destroyed window,
            // so the loop goes on without a window: it is then sent a quit message of its own.
            if (!_ended.Wait(3000))
                typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethods(Any).First(m => m.Name == "PostMessage" && m.GetParameters().Length == 4).Invoke(null, new object[]
                    { uiControl.Handle, Enum.ToObject(typeof(Control).Assembly.GetType("System.Windows.Forms.Msg"), 0x12 /* WM_QUIT */), IntPtr.Zero, IntPtr.Zero });
            if (!_ended.Wait(10000)) throw new TimeoutException("The window's message loop did not end.");
        }
    }
}
