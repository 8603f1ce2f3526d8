using System.Windows;

namespace TeltaLix.Windows
{
	/// <summary>
	/// Base of the application's windows.
	/// </summary>
	public class CustomWindow : Window
	{
	}
}
