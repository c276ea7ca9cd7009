/*
 * Code-behind for a plain window that closes when its close-button mouse handler fires.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltaria.UserInterface.EncryptWindow
{
	public partial class PaidSendDescriptionWindow : Window
	{
		public PaidSendDescriptionWindow()
		{
			InitializeComponent();
		}

		void CloseButton(object sender, MouseButtonEventArgs e)
		{
			Close();
		}
	}
}
