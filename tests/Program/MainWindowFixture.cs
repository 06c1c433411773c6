/*
 * Hosts the program's main form for the window tests on a single STA thread with its own message
 * loop. The fixture is created once for the collection and disposed after its last test. Test code
 * reaches that thread only through Run, which marshals calls through a hidden control. A timer on
 * the same thread closes every other visible form and records its texts. Prepare resets the user's
 * settings and layout files, and Start drops cached INI readers before building a new form through
 * the private members that Main would have set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using WindLDR.ConfigurationManagement;
using WindLDR.Globals.Enums;
using WindLDR.Globals.Functions;
using WindLDR.Globals.INIFileHandler;
using WindLDR.Serialization;
using WINDLDR;
using Xunit;

// The program keeps its state in static members, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindLDR.Tests.Program
{
    [CollectionDefinition(Name)]
    public class MainWindowCollection : ICollectionFixture<MainWindowFixture>
    {
        public const string Name = "MainWindow";
    }

    /// <summary>
    /// Starts the main window behind the licence check, as Main does after it, on a UI thread of
    /// its own. The dialogs that appear meanwhile are closed and their texts kept in Dialogs.
    /// </summary>
    public sealed class MainWindowFixture : IDisposable
    {
        /// <summary>
        /// Covers both static and instance non-public members, since the reflection below needs
        /// either kind.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic;

        private readonly Thread thread;
        /// <summary>
        /// Created on the UI thread and used by Run to marshal calls there. It is set before ready
        /// is signalled, so it is never null once the constructor returns.
        /// </summary>
        private Control ui;

        public MainWindowFixture()
        {
            // Prepare and Start read the shipped files from this folder.
            ConfigurationManager.ApplicationPath = AppFolder;
            using (var ready = new ManualResetEventSlim())
            {
                thread = new Thread(() =>
                {
                    ui = new Control();
                    // CreateControl gives the control a handle on this thread, which Invoke needs.
                    ui.CreateControl();
                    // A Windows Forms timer ticks on the thread that created it, so CloseDialogs
                    // runs here every 100 ms between other queued work.
                    var closer = new System.Windows.Forms.Timer { Interval = 100 };
                    closer.Tick += (sender, e) => CloseDialogs();
                    closer.Start();
                    // Signalled just before the loop starts, once the control exists.
                    ready.Set();
                    // With no main form given, the loop runs until Dispose calls ExitThread.
                    Application.Run();
                }) { IsBackground = true };
                // Windows Forms needs an STA thread. As a background thread it does not keep the
                // test process alive.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.Wait();
            }
            // Prepare and Start run on the test thread; Start switches to the UI thread to build
            // the form.
            Prepare();
            Start();
        }

        public static string AppFolder => Path.GetDirectoryName(Application.ExecutablePath);

        public static string UserIni => LadderSerialiser.GetINIFilePath(false);

        public MainForm Form { get; private set; }

        public List<string> Dialogs { get; } = new List<string>();

        /// <summary>
        /// The user's temp folder as installed, with these INI changes ("Section/Key", value, ...).
        /// </summary>
        public static void Prepare(params string[] settings)
        {
            string temp = LadderSerialiser.TempFolderPath;
            // Overwrites the user's INI and layout files with the copies shipped next to the
            // program.
            File.Copy(Path.Combine(AppFolder, "WINDLDR.ini"), UserIni, true);
            File.Copy(Path.Combine(AppFolder, "Layout.xml"), LadderSerialiser.LayoutFilePath, true);
            Directory.GetFiles(temp, "*.pjw").ToList().ForEach(File.Delete);
            if (Directory.Exists(Path.Combine(temp, "ApplicationInfo")))
            {
                Directory.Delete(Path.Combine(temp, "ApplicationInfo"), true);
            }
            var ini = new INIFile(UserIni);
            // Settings must come in pairs, since i steps by 2 and reads i + 1. ("Display/Decimal",
            // "1") writes Decimal=1 in [Display].
            for (int i = 0; i < settings.Length; i += 2)
            {
                ini.WriteValue(settings[i].Split('/')[0], settings[i].Split('/')[1], settings[i + 1]);
            }
        }

        /// <summary>
        /// Starts a new main window (hiding the last) with these arguments, standalone or, with
        /// /NV4SIMUHWND:, as the simulator's start (AssociatedFB); returns the dialogs' texts.
        /// </summary>
        public List<string> Start(params string[] arguments)
        {
            // Any argument starting with /NV4SIMUHWND: marks the start as AssociatedFB; otherwise
            // the invoker is None.
            var invoker = arguments.Any(argument => argument.StartsWith("/NV4SIMUHWND:")) ? TALVINIAApplications.AssociatedFB : TALVINIAApplications.None;
            // Cached readers for every ApplicationInfo file, under both the application folder and
            // the temp folder, are dropped along with the user INI, so the new form reads the
            // files as Prepare left them.
            foreach (string file in Directory.GetFiles(Path.Combine(AppFolder, "ApplicationInfo")).Select(Path.GetFileName))
            {
                INICollection.Instance.RemoveINIFile(Path.Combine(AppFolder, "ApplicationInfo", file));
                INICollection.Instance.RemoveINIFile(Path.Combine(LadderSerialiser.TempFolderPath, "ApplicationInfo", file));
            }
            INICollection.Instance.RemoveINIFile(UserIni);
            // Texts gathered from here on are what Start returns.
            Dialogs.Clear();
            Run(() =>
            {
                // The previous form is hidden, not closed, before the next one is built.
                Form?.Hide();
                // Fills the private static argument array as Main would, with the executable path
                // first, then runs the private parser on it.
                typeof(MainForm).GetField("commandLineArguments", Private).SetValue(null, arguments.Prepend(Application.ExecutablePath).ToArray());
                typeof(MainForm).GetMethod("GetFilePathFromArguments", Private).Invoke(null, null);
                // The invoker, the reference configuration path and the copied configuration are
                // all set before the form is constructed.
                GlobalFunctions.ApplicationInvoker = invoker;
                Common.Defines.StaticVariables.TCE_REFERENCE_CONFIG_PATH = LadderSerialiser.GetTemporaryFolderPath();
                LadderSerialiser.CopyConfigToSymbolFactoryFolder();
                Form = new MainForm();
                // The new form is stored in the private static mainForm field and also given the
                // invoker.
                typeof(MainForm).GetField("mainForm", Private).SetValue(null, Form);
                Form.Invoker = invoker;
                Form.Show();
            });
            return Dialogs;
        }

        /// <summary>
        /// Ends the UI thread, so that no window outlives the tests.
        /// </summary>
        public void Dispose()
        {
            // ExitThread runs on the UI thread to end its loop, and Join then waits for the thread
            // to finish.
            Run(Application.ExitThread);
            thread.Join();
        }

        public void Run(Action action)
        {
            // Invoke blocks until the action has run on the UI thread and rethrows its exception
            // here.
            ui.Invoke(action);
        }

        public T Run<T>(Func<T> function)
        {
            // Invoke returns object, which is cast back to T.
            return (T)ui.Invoke(function);
        }

        public T Field<T>(string name)
        {
            // Reads a private field of the current form by name; an unknown name makes GetField
            // return null, and the call then throws.
            return (T)typeof(MainForm).GetField(name, Private).GetValue(Form);
        }

        public BaseItem Item(string name)
        {
            // Searches the bars of every ribbon tab for the item with this name. Only items held
            // directly by a bar are found, and First throws if none matches.
            return Field<RibbonControl>("ribbonMain").Items.Cast<RibbonTabItem>().SelectMany(tab => tab.Panel.Controls.Cast<RibbonBar>())
                .SelectMany(bar => bar.Items.Cast<BaseItem>()).First(item => item.Name == name);
        }

        private void CloseDialogs()
        {
            // ToList takes a snapshot, since closing forms changes Application.OpenForms during
            // the loop. The main form and hidden forms are left alone.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(form => !(form is MainForm) && form.Visible).ToList())
            {
                // The record is the dialog's title followed by all its private string fields,
                // joined by spaces, with null fields as empty text.
                IEnumerable<object> texts = dialog.GetType().GetFields(Private).Where(field => field.FieldType == typeof(string)).Select(field => field.GetValue(dialog));
                Dialogs.Add(string.Join(" ", texts.Prepend(dialog.Text)));
                dialog.Close();
            }
        }
    }
}
