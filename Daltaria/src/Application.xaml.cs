/*
 * Runs the WPF application's lifetime and lets shared window chrome be dragged and closed. Startup
 * logs the launch, initializes the client with the cached product version, clears a leftover local
 * folder, then hands the command-line arguments to the startup model. Exit drains queued file
 * removals and, when online, runs the storage and record queues in parallel and waits for both,
 * all before the client is deinitialized. Unhandled dispatcher exceptions are logged and, outside
 * debug builds, turned into a crash report followed by shutdown. `Build` exposes fixed
 * build-flavour flags that the crash handler and diagnostics read.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Services;
using System.Threading.Tasks;
using Daltaria.Service.Tracking;
using API;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Controls;
using Daltaria.UserInterface;
using System.IO;
using System.Windows.Threading;
using Services.Storage;
using Daltaria.UserInterface.DecryptWindow;
using Daltaria.UserInterface.EncryptWindow;

namespace Daltaria
{
    /// <summary>
    /// Interaction logic for Application.xaml
    /// </summary>
    public partial class Application : System.Windows.Application
    {
        /// <summary>
        /// Cache for `Version`; it is filled on first read and stays null or empty if the assembly
        /// carries no product version, in which case every read queries the file again.
        /// </summary>
        private static string version;
        public static string Version
        {
            get
            {
                if (string.IsNullOrEmpty(version))
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    // Reads the product version from the file metadata of the running assembly,
                    // not from the assembly version attribute.
                    FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(assembly.Location);
                    version = fileVersion.ProductVersion;
                }
                return version;
            }
        }

        public Application()
        {
            // Hooked in the constructor so that exceptions raised during `OnStartup` also reach
            // the crash handler.
            Dispatcher.UnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
        }

        protected override void OnExit(ExitEventArgs exitArgs)
        {
            base.OnExit(exitArgs);

            // Queued removals run before the online check, so they happen even when the app exits
            // offline.
            FileRemovalService.ProcessQueued();

            if (!API.Connection.ConnectionStatus.Offline)
            {
                try
                {
                    // The two queues run at the same time on the thread pool, and `WaitAll` blocks
                    // exit until both end; a failure in either arrives as an `AggregateException`,
                    // and only its stack trace is logged, before the client is deinitialized.
                    var unitStorageProcessing = Task.Run(() => UnitStorageService.Process());
                    var recordQueueProcessing = Task.Run(async () => await RecordQueue.ProcessRecordQueueAsync());

                    Task.WaitAll(unitStorageProcessing, recordQueueProcessing);
                }
                catch (Exception e)
                {
                    Log.File(e.StackTrace);
                }
            }

            DaltariaClient.Deinitialize();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Diagnostics.LogStartup(e.Args);
            // The client needs the version at initialization, so `Version` is read here before any
            // window exists.
            DaltariaClient.Initialize(Version);

            // Wiped recursively on each start, so nothing placed in this folder survives a
            // restart.
            string tempDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/daltaria/locker_dir";
            if (Directory.Exists(tempDirectory))
            {
                Directory.Delete(tempDirectory, true);
            }

            StartupModel.Load();
            // `Load` must run before `Process`, which acts on the raw command-line arguments.
            StartupModel.Process(e.Args);
        }

        /// <summary>
        /// Returns every settings store to its defaults and saves each one. `Config.Reset` alone
        /// does not persist, so `Save` has to follow it; `UpdateSettings` is forced to false after
        /// the reset, so the saved value is false whatever its default is.
        /// </summary>
        public static void CleanSettings()
        {
            ServicesSettingsManager.Reset();

            EncryptWindow.Default.Reset();
            EncryptWindow.Default.Save();

            DecryptWindowSettings.Default.Reset();
            DecryptWindowSettings.Default.Save();

            Config.Reset();
            Config.Property.UpdateSettings = false;
            Config.Save();
        }

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            HandleException(e);
        }

        private void HandleException(DispatcherUnhandledExceptionEventArgs e)
        {
            Log.File("[app] Exception: {0}; Source: {1}; Message: {2}; TargetSite: {3}; Stack: {4}",
                     e.Exception.GetType().FullName,
                     e.Exception.Source,
                     e.Exception.Message,
                     e.Exception.TargetSite,
                     e.Exception.StackTrace);

            // In debug builds the exception is left unhandled, so the default WPF handling still
            // applies and no report or dialog appears.
            if (Build.IsDebug)
            {
                e.Handled = false;
                return;
            }

            // The report shows a dialog and may post data before `Shutdown` ends the application.
            CrashReport report = new CrashReport(e);
            report.Process();

            Current.Shutdown();
        }

        /// <summary>
        /// The title bar's `DockPanel` holds its owning `Window` in `Tag`. `DragMove` needs the
        /// left button to be pressed, which this preview event guarantees.
        /// </summary>
        private void BASE_TitleField_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((Window)((DockPanel)sender).Tag).DragMove();
        }

        /// <summary>
        /// The close button's `Tag` must hold the owning `Window`, as the cast expects.
        /// </summary>
        private void BASE_CloseButton_Click(object sender, RoutedEventArgs e)
        {
            ((Window)((Button)sender).Tag).Close();
        }
    }

    /// <summary>
    /// Compile-time build flavour; only `IsRelease` is true, so `Name` returns "release".
    /// </summary>
    public class Build
    {
        public static bool IsDebug => false;

        public static bool IsStaging => false;

        public static bool IsBeta => false;

        public static bool IsRelease => true;

        /// <summary>
        /// Checked in the order debug, staging, beta, so the first true flag wins and "release" is
        /// the fallback.
        /// </summary>
        public static string Name
        {
            get
            {
                if (IsDebug)
                {
                    return "debug";
                }

                if (IsStaging)
                {
                    return "staging";
                }

                if (IsBeta)
                {
                    return "beta";
                }

                return "release";
            }
        }
    }
}
