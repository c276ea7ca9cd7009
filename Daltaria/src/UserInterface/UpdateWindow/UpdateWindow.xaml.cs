/*
 * Shows a non-modal window bound to an UpdateModel, awaits the model's update and then closes the
 * window. UpdateCancel runs whenever the window closes, including the close after a finished
 * update.
 */
using System.Threading.Tasks;
using System.Windows;

namespace Daltaria.UserInterface.UpdateWindow
{
    public partial class UpdateWindow
    {
        public UpdateModel Model = new UpdateModel();

        public UpdateWindow()
        {
            InitializeComponent();
            DataContext = Model;
        }

        public static async Task OpenAsync()
        {
            var window = new UpdateWindow();
            window.Closed += (d, e) =>
            {
                window.Model.UpdateCancel();
            };

            window.Show();
            await window.Model.UpdateAsync();
            window.Close();
        }
    }
}
