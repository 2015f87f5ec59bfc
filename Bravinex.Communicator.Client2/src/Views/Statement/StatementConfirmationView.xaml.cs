/*
 * Shows a statement confirmation bound to a StatementConfirmationVM it creates itself. It cancels
 * in-place navigation and hands absolute http and https links to Process.Start.
 */
namespace Bravinex.Communicator.Client2.Views.Statement
{
	using System;
	using System.Diagnostics;
	using System.Windows.Controls;
	using System.Windows.Navigation;

	using Bravinex.Communicator.Client2.ViewModel.Statements;

	public partial class StatementConfirmationView : UserControl
	{
		public StatementConfirmationView()
		{
			this.InitializeComponent();
			this.DataContext = new StatementConfirmationVM();
		}

		
		private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			if (e.Uri != null)
			{
				// Every navigation with a non-null URI is cancelled. Only absolute http or https
				// links are opened outside, so for example a mailto link goes nowhere.
				e.Cancel = true;
				if (IsWebLink(e.Uri))
				{
					Process.Start(new ProcessStartInfo { FileName = e.Uri.ToString() });
				}
			}
		}

		private static bool IsWebLink(Uri uri)
		{
			return uri.IsAbsoluteUri
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}
	}
}
