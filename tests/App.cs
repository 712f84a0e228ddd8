using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GenericHid;
using Xunit;

namespace GenericHid.Tests
{
    /// <summary>
    /// The real FrmMain, shown and loaded, with the stand-in keyboard of stubs/win32 behind it.
    /// </summary>
    internal sealed class App : IDisposable
    {
        internal static readonly string StateFile = Path.Combine(Path.GetTempPath(), "GenericHid.Tests.keyboard");
        internal readonly FrmMain Form;

        static App()
        {
            Environment.SetEnvironmentVariable("GENERICHID_KEYBOARD", StateFile);
        }

        /// <param name="keyboard">the state file's lines, or null for no keyboard</param>
        internal App(string keyboard)
        {
            Keyboard(keyboard);
            Form = new FrmMain();
            Form.Show();
            Application.DoEvents();
        }

        internal static void Keyboard(string lines)
        {
            if (lines == null)
            {
                File.Delete(StateFile);
            }
            else
            {
                File.WriteAllText(StateFile, lines);
            }
            Thread.Sleep(100);
        }

        internal static bool Pump(Func<bool> until, int milliseconds = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!until() && watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return until();
        }

        private static FieldInfo Field(string name)
        {
            return typeof(FrmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
        }

        internal T Get<T>(string name)
        {
            return (T)Field(name).GetValue(Form);
        }

        internal void Set(string name, object value)
        {
            Field(name).SetValue(Form, value);
        }

        internal object Call(string name, params object[] args)
        {
            foreach (MethodInfo method in typeof(FrmMain).GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.Name == name && method.GetParameters().Length == args.Length)
                {
                    return method.Invoke(Form, args);
                }
            }
            throw new MissingMethodException(name);
        }

        internal Button Key(int usage)
        {
            return Get<Button[]>("keybtn")[usage];
        }

        /// <summary>
        /// Runs open, and hands each modal form that it opens, in turn, to the next of acts.
        /// </summary>
        internal static void Modal(Action open, params Action<Form>[] acts)
        {
            int handled = 0;
            System.Collections.Generic.List<Form> seen = new System.Collections.Generic.List<Form>();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form dialog in Application.OpenForms)
                {
                    if (dialog.Modal && !seen.Contains(dialog))
                    {
                        seen.Add(dialog);
                        // One that no act expects is closed and counted, so the test fails rather than waits.
                        Action<Form> act = handled < acts.Length ? acts[handled] : delegate(Form unexpected) { unexpected.Close(); };
                        handled++;
                        dialog.BeginInvoke(new MethodInvoker(delegate { act(dialog); }));
                        break;
                    }
                }
            };
            timer.Start();
            try
            {
                open();
            }
            finally
            {
                timer.Dispose();
            }
            Assert.Equal(acts.Length, handled);
        }

        internal static string MessageText(Form box)
        {
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                Form.Close();
            }
            Application.DoEvents();
        }
    }
}
