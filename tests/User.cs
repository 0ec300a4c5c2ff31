using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JallaLio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs Form1 on a thread of its own as Program does and plays its user: clicks the given
    /// buttons in turn, picks File in the file dialog and Port in FormSceltaPorta, answers Yes to
    /// every question and OK to every other message box, and records each box as "caption: text".
    /// </summary>
    class User
    {
        public readonly List<string> Boxes = new List<string>();
        /// <summary>Called at each box, before it is answered.</summary>
        public static System.Action Seeing;
        public Form1 Form;
        string file, port;
        Queue<string> clicks;
        bool busy;

        public static User Run(string file, string port, params string[] buttons)
        {
            var user = new User { file = file, port = port, clicks = new Queue<string>(buttons) };
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    user.Form = new Form1();
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += user.Tick;
                    timer.Start();
                    Application.Run(user.Form);
                    timer.Dispose();
                }
                catch (Exception e) { failure = e; }
            }) { IsBackground = true };
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the updater did not finish");
            Assert.Null(failure);
            return user;
        }

        public T Get<T>(string field)
        {
            return (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        static object Field(object owner, string name)
        {
            return owner.GetType().BaseType.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        void Tick(object sender, EventArgs e)
        {
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Form && f.Visible);
            if (dialog is FormSceltaPorta)
            {
                ((FormSceltaPorta)dialog).comboBoxPorte.SelectedItem = port;
                ((Button)dialog.AcceptButton).PerformClick();
            }
            else if (dialog != null && dialog.GetType().Name == "MessageBoxForm")
            {
                var text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                Boxes.Add(dialog.Text + ": " + text);
                Seeing?.Invoke();
                var buttons = dialog.Controls.OfType<Button>().ToList();
                (buttons.FirstOrDefault(b => b.DialogResult == DialogResult.Yes) ?? buttons.First()).PerformClick();
            }
            else if (dialog != null)
            {
                var fileDialog = Get<OpenFileDialog>("openFileDialog1");
                ((ComboBox)Field(fileDialog, "fileNameComboBox")).Text = file;
                ((Button)Field(fileDialog, "openSaveButton")).PerformClick();
            }
            else if (!busy && clicks.Count > 0)
            {
                var button = Get<Button>(clicks.Dequeue());
                busy = true;
                Form.BeginInvoke((MethodInvoker)delegate { button.PerformClick(); busy = false; });
            }
            else if (!busy)
            {
                Form.Close();
            }
        }

        /// <summary>The folder that holds stubs/.</summary>
        public static string Root()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs"))) { dir = Path.GetDirectoryName(dir.TrimEnd('/')); }
            return dir;
        }

        public static string Write(string name, string text)
        {
            var path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, text.Replace("\n", "\r\n"));
            return path;
        }
    }

    /// <summary>
    /// A stand-in attached to a serial port through socat, as stubs/with-ports attaches one; the
    /// tests run inside that script's private /dev.
    /// </summary>
    class Port : IDisposable
    {
        public const string Name = "/dev/ttyUSB0";
        readonly Process socat;

        public Port(string standIn)
        {
            socat = Process.Start("socat", "PTY,link=" + Name + ",raw,echo=0 \"EXEC:" + standIn + "\"");
            while (!File.Exists(Name)) { Assert.False(socat.HasExited, "socat ended"); Thread.Sleep(50); }
        }

        /// <summary>Unplugs the stand-in; the updater keeps the port it opened.</summary>
        public void Dispose()
        {
            if (!socat.HasExited) { socat.Kill(); }
            socat.WaitForExit();
            File.Delete(Name);
        }
    }
}
