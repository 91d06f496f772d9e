using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BarCodeOneClick_PT980;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BarCodeOneClick_PT980.Tests
{
    /// <summary>
    /// Starts the program through its own entry point on a UI thread of its own, with the stand-in
    /// device at Device (absent until a test creates it) and the program's data folders in a fresh
    /// temporary folder. Answers the dialogs a job opens as a user would.
    /// </summary>
    sealed class App : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "pt980-" + Guid.NewGuid().ToString("N"));
        public readonly MainForm Form;
        private readonly Thread ui;
        private readonly List<Exception> errors = new List<Exception>();

        public App()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("RAPI_DEVICE_DIR", Device);
            Tools.downloadDirectory = Path.Combine(Root, "DownloadData");
            Tools.uploadDirectory = Path.Combine(Root, "UploadData");
            ui = new Thread(() =>
            {
                // An error on the UI thread fails the test, instead of opening Mono's exception
                // dialog, which would wait for a click.
                Application.ThreadException += (sender, e) => errors.Add(e.Exception);
                typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Form = WaitFor(() => Forms().OfType<MainForm>().FirstOrDefault(f => f.Visible));
        }

        public string Device
        {
            get { return Path.Combine(Root, "device"); }
        }

        /// <summary>
        /// Attaches the stand-in device with its empty \Flash Disk storage.
        /// </summary>
        public void AttachDevice()
        {
            Directory.CreateDirectory(Path.Combine(Device, "Flash Disk"));
        }

        public string DeviceFile(string name)
        {
            return Path.Combine(Device, "Flash Disk", name);
        }

        public T Field<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
        }

        public T OnUi<T>(Func<T> read)
        {
            return (T)Form.Invoke(read);
        }

        public static T WaitFor<T>(Func<T> probe) where T : class
        {
            for (int i = 0; i < 400; i++)
            {
                T found = probe();
                if (found != null)
                {
                    return found;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException();
        }

        private static List<Form> Forms()
        {
            try
            {
                return Application.OpenForms.Cast<Form>().ToList();
            }
            catch (InvalidOperationException)
            {
                return new List<Form>();
            }
        }

        /// <summary>
        /// Runs a job of the form on a worker thread, as its button does, and returns the texts of
        /// the message boxes it showed. Each box gets answer's reply (OK or Yes by default); the
        /// sheet chooser gets sheet chosen, or is closed with no choice when sheet is null.
        /// </summary>
        public List<string> Run(ThreadStart job, string sheet = null, Func<string, DialogResult> answer = null)
        {
            List<string> messages = new List<string>();
            HashSet<Form> handled = new HashSet<Form>();
            Thread worker = new Thread(job);
            worker.Start();
            for (int i = 0; !worker.Join(50); i++)
            {
                Assert.True(i < 1200, "the job did not end");
                foreach (Form dialog in Forms().Where(f => f.Visible && f.IsHandleCreated && !handled.Contains(f)))
                {
                    if (dialog is Form1)
                    {
                        handled.Add(dialog);
                        dialog.Invoke(new MethodInvoker(() =>
                        {
                            if (sheet != null)
                            {
                                ((ListBox)dialog.Controls["lstSheets"]).SelectedItem = sheet;
                                ((Button)dialog.Controls["btnOK"]).PerformClick();
                            }
                            else
                            {
                                dialog.Close();
                            }
                        }));
                    }
                    else if (dialog.GetType().Name == "MessageBoxForm")
                    {
                        handled.Add(dialog);
                        string text = (string)dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                        messages.Add(text);
                        DialogResult reply = answer == null ? DialogResult.OK : answer(text);
                        dialog.Invoke(new MethodInvoker(() => dialog.DialogResult = reply));
                    }
                }
            }
            return messages;
        }

        public void Dispose()
        {
            Form.Invoke(new MethodInvoker(Form.Close));
            ui.Join();
            Environment.SetEnvironmentVariable("RAPI_DEVICE_DIR", null);
            Directory.Delete(Root, true);
            Assert.Empty(errors);
        }
    }
}
