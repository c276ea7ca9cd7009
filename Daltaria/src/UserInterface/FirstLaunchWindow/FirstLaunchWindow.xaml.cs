/*
 * Code-behind for the first-launch window; its only own behaviour is opening an external
 * documentation page through the shell.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltaria.UserInterface.FirstLaunchWindow
{
	public partial class FirstLaunchWindow : Window
	{
		public FirstLaunchWindow()
		{
			InitializeComponent();
		}

		private void OpenDocsButton_Click(object sender, RoutedEventArgs e)
		{
			System.Diagnostics.Process.Start("https://docs.filevault.example/#/");
		}
	}
}
