/*
 * Code-behind for the login window; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
namespace BPA
{
	/// <summary>
	/// Login.xaml 的互動邏輯
	/// </summary>
	public partial class Login : Window
	{
		public Login()
		{
			this.InitializeComponent();
		}
	}
}
