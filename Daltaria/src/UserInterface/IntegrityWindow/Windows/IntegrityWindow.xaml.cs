/*
 * Dialog that wraps an IntegrityModel for one file and is its own DataContext, so XAML reaches the
 * model through Model and the continue action through ContinueCommandAsync.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using System.Windows.Threading;
using NortaRia;
using NortaRia.Exceptions;
using NortaRia.FileMetadata;
using Daltaria.Service.FileHeaderChecker;
using Daltaria.UserInterface.IntegrityWindow.Models;
using Daltaria.User.Account;
using Services.Password;
using Daltaria.Common;
using Daltaria.Utilities;
using System.Windows.Controls;
using System.IO.Compression;
using Services.Storage;

namespace Daltaria.UserInterface.IntegrityWindow.Windows
{
	public partial class IntegrityWindow : Window
	{
		public IntegrityModel Model { get; set; }
		public ICommand ContinueCommandAsync { get; set; }
		public IntegrityWindow(string file_path)
		{
			// The command and model exist before InitializeComponent, and DataContext is set last,
			// so bindings resolve against a fully prepared window.
			ContinueCommandAsync = new RelayCommandAsync(ContinueButtonAsync);
			Model = new IntegrityModel(file_path);
			Model.ErrorMessage = null;
			InitializeComponent();
			DataContext = this;
		}
		/// <summary>
		/// Blocks the caller until the dialog closes, because it uses ShowDialog.
		/// </summary>
		public static void Open(string file_path)
		{
			var integrityWindow = new IntegrityWindow(file_path);
			integrityWindow.ShowDialog();
		}
		private async Task ContinueButtonAsync(object parameter)
		{
			// The password is read from the password box when the command runs. Submit reports the
			// outcome through the model's pages and messages.
			await Model.Submit(FloatingPasswordBox.Password);
		}
		private void Button_Click(object sender, RoutedEventArgs e)
		{
		}
		private void ButtonClose(object sender, RoutedEventArgs e)
		{
			Close();
		}
		private void Card_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}
	}
}
