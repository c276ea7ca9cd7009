/*
 * Turns an unhandled dispatcher exception into a crash report. `Process` logs the exception and
 * shows a Polish Yes/No dialog with its type, source and message, and only on Yes sends a JSON
 * payload holding the time, the current user id, the app and OS versions and the whole exception,
 * then tells the user the outcome.
 */
using API.Endpoints;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Daltaria
{
    /// <summary>
    /// Shape of the JSON payload; `Exception` is serialized by Json.NET with all of its public
    /// properties.
    /// </summary>
    public class CrashReportData
    {
        public DateTime Date;
        public string CurrentUser;
        public string AppVersion;
        public string SystemVersion;
        public Exception Exception;
    }

    public class CrashReport
    {
        public DispatcherUnhandledExceptionEventArgs Args { get; set; }
        public Exception Exception => Args.Exception;

        public string ExceptionClass => Exception.GetType().FullName;

        public CrashReport(DispatcherUnhandledExceptionEventArgs e)
        {
            Args = e;
        }

        public void Process()
        {
            if (Show()) Send();
        }

        public bool Show()
        {
            LogToFile();

            string message = "W aplikacji wystąpił błąd. Naprawimy to najszybciej " +
                             "jak możliwe, jeśli otrzymamy raport błędu.\n\n" +
                             "Szczegóły:\n{0} @ {1}\n{2}\n\n" +
                             "Czy chcesz wysłać do nas dokładny raport błędu?";
            message = string.Format(message, ExceptionClass, Exception.Source, Exception.Message);
            // Yes is the default button, so pressing Enter sends the report.
            var messageBoxResult = MessageBox.Show(message, "Błąd aplikacji", MessageBoxButton.YesNo, MessageBoxImage.Error, MessageBoxResult.Yes);

            return messageBoxResult == MessageBoxResult.Yes;
        }

        private void LogToFile()
        {
            Log.File("[app] Exception: {0}; Source: {1}; Message: {2}; TargetSite: {3}; Stack: {4}",
                         ExceptionClass,
                         Exception.Source,
                         Exception.Message,
                         Exception.TargetSite,
                         Exception.StackTrace);
        }

        private string ToJson()
        {
            // `DateTime.Now` is local time. This runs inside the send task, so a failure here,
            // such as a missing current user, surfaces in `Send`'s catch.
            var data = new CrashReportData
            {
                Date = DateTime.Now,
                CurrentUser = User.Account.CurrentUser.Id,
                AppVersion = Application.Version,
                Exception = Exception,
                SystemVersion = Environment.OSVersion.ToString(),
            };

            return JsonConvert.SerializeObject(data);
        }

        public void Send()
        {
            try
            {
                // The post is awaited on a thread-pool task, away from the UI context, so blocking
                // with `Wait` on the dispatcher thread does not deadlock; errors come back wrapped
                // in `AggregateException`, whose message and type the catch shows.
                Task t = Task.Run(async () =>
                {
                    await CrashEndpoint.PostAsync(ToJson());
                });
                t.Wait();

                MessageBox.Show("Raport został wysłany. Aplikacja zostanie zamknięta. Uruchom ją ponownie.");
            }
            catch (Exception e)
            {
                MessageBox.Show(String.Format("Raport nie został wysłany: {0} ({1})", e.Message, e.GetType().ToString()),
                                "Problem z wysyłką raportu",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
        }
    }
}
