/*
 * Downloads the installer, runs it silently and records in the config whether an update is still
 * pending, with a timer-driven check asking the server whether one is needed. UpdateAsync drives
 * one update: Download saves the file under a unique temp name, IsValidFile confirms it exists,
 * then Execute runs it and waits for its exit code. The shared WebClient feeds ProgressValue and
 * ProgressMax for a progress display, and UpdateCancel stops it mid-download. Initialize starts
 * the periodic Check and Deinitialize stops it.
 */
using API.Endpoints;
using Microsoft.VisualBasic;
using Daltaria.User;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
namespace Daltaria.UserInterface.UpdateWindow
{
    public class UpdateModel : BaseModel
    {
        public double ProgressValue
        {
            get => progressValue;
            set
            {
                progressValue = value;
                RaisePropertyChanged("ProgressValue");
            }
        }

        public double ProgressMax
        {
            get => progressMax;
            set
            {
                progressMax = value;
                RaisePropertyChanged("ProgressMax");
            }
        }


        private double progressValue;

        /// <summary>
        /// Starts at 1 so the maximum is nonzero before the first progress event arrives.
        /// </summary>
        private double progressMax = 1;

        private WebClient webClient;

        private static Timer updateTimer;

        public UpdateModel()
        {
            webClient = new WebClient();

            // A null Proxy makes the client bypass the system default proxy.
            if (!Config.Property.UseProxy)
            {
                webClient.Proxy = null;
            }

            // Each progress event overwrites both values, so the bar tracks bytes received against
            // the total for the current download.
            webClient.DownloadProgressChanged += delegate (object sender, DownloadProgressChangedEventArgs e)
            {
                ProgressMax = e.TotalBytesToReceive;
                ProgressValue = e.BytesReceived;
            };
        }
        private async Task Download(string url, string fileName)
        {
            Log.File("UpdateModel.Download() {0}, {1}", url, fileName);

            try
            {
                await webClient.DownloadFileTaskAsync(new Uri(url), fileName);
            }
            catch (Exception)
            {
                // A cancelled or failed download leaves no part of the installer to run.
                File.Delete(fileName);
            }
        }


        /// <summary>
        /// Rebuilds this process's arguments, skipping index 0 (the executable), joined by single
        /// spaces, e.g. ["app.exe","a","b"] gives "a b".
        /// </summary>
        private string GetOriginalCmdLine()
        {
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            string result = string.Empty;
            for (int i = 1; i < commandLineArgs.Length; i++)
            {
                // Arguments containing a space are wrapped in the alternate format so they stay
                // one token.
                string format = commandLineArgs[i].Contains(" ") ? "\\sm\"{0}\\sm\"" : "{0}";
                result += string.Format(format, commandLineArgs[i]) + ((i + 1 < commandLineArgs.Length) ? " " : "");
            }

            return result;
        }

        private bool Execute(string fileName)
        {
            using Process process = new Process();
            process.StartInfo.Verb = "open";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.Arguments = string.Format("/execute=\"{0}\" /SP- /silent /noicons /NOCLOSEAPPLICATIONS", GetOriginalCmdLine());
            process.StartInfo.FileName = fileName;

            Log.File("UpdateModel.Execute(). Arguments: {0}", process.StartInfo.Arguments);

            try
            {
                Log.File("UpdateModel.Execute(); Start()");
                process.Start();
            }
            catch (Exception e)
            {
                string message = string.Format("Wystąpił problem z uruchomieniem instalatora: {0}\n\nZaktualizuj przy kolejnym uruchomieniu Daltaria.", e.Message);
                Log.File("UpdateModel.Execute(); Start() error: {0}", message);
                MessageBox.Show(message, "Problem z uruchomieniem instalatora", MessageBoxButton.OK, MessageBoxImage.Hand);

                return false;
            }

            // Blocks until the installer ends, so the exit code below is final.
            process.WaitForExit();

            Log.File("UpdateModel.Execute(); ExitCode: {0}", process.ExitCode);

            if (process.ExitCode != 0)
            {
                MessageBox.Show("Wystąpił problem z uruchomieniem instalatora.\n\nZaktualizuj przy kolejnym uruchomieniu Daltaria.", "Problem z uruchomieniem instalatora", MessageBoxButton.OK, MessageBoxImage.Hand);

                return false;
            }

            return true;
        }

        public async Task UpdateAsync()
        {
            string url = "https://downloads.example/download/windows";
            // A fresh GUID gives each attempt its own file, so an earlier download cannot be
            // mistaken for this one.
            string fileName = Path.GetTempPath() + "Daltaria-Setup-" + Guid.NewGuid().ToString("N") + ".exe";

            await Download(url, fileName);

            // After a cancel or failure, Download has deleted the file, so this check is what
            // reports the problem.
            if (!IsValidFile(fileName))
            {
                return;
            }

            // Cleared and saved before the installer starts.
            Config.Property.NeedUpdate = false;
            Config.Save();

            if (!Execute(fileName))
            {
                Config.Property.NeedUpdate = true;
                return;
            }

            Log.File("UpdateModel.UpdateAsync() success");
        }

        private bool IsValidFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                Log.File("UpdateModel.IsValidFile() - brak pliku lub pusty");
                MessageBox.Show("Wystąpił problem z pobraniem aktualizacji.\n\nZaktualizuj przy kolejnym uruchomieniu Daltaria.", "Nie znaleziono instalatora", MessageBoxButton.OK, MessageBoxImage.Hand);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Cancelling makes the pending download throw, which Download catches before UpdateAsync
        /// reports the missing file.
        /// </summary>
        public void UpdateCancel()
        {
            Log.File("UpdateModel.UpdateCancel()");

            webClient.CancelAsync();
        }

        public static void Initialize()
        {
            // Due time zero runs the first check at once, then every 30 seconds on a pool thread;
            // Check is async void, so a slow request can overlap the next tick.
            updateTimer = new Timer(Check, null, TimeSpan.Zero, TimeSpan.FromSeconds(30));
        }

        public static void Deinitialize()
        {
            // Halting further callbacks before disposal; the null checks allow calling this before
            // Initialize.
            updateTimer?.Change(-1, -1);
            updateTimer?.Dispose();
        }

        public static async void Check(object state)
        {
            var response = await UpdateEndpoint.PostAsync(Application.Version);

            // On an unsuccessful response nothing is changed.
            if (response.Success)
            {
                Config.Property.NeedUpdate = response.NeedUpdate;

                User.Account.CurrentUser.Assign(response.User, response.Company);

                try
                {
                    User.Account.CurrentUser.Save();
                }
                catch { }
            }
        }
    }
}
