/*
 * Binds a statement view to an ActiveStatementVM and stops in-place navigation of its hosted
 * content, handing web links to Process.Start instead.
 */
namespace Bravinex.Communicator.Client2.Views.Statement
{
	using System;
	using System.Diagnostics;
	using System.Windows.Controls;
	using System.Windows.Navigation;

	using Bravinex.Communicator.Client2.ViewModel.Statements;

	public partial class ActiveStatementView : UserControl
	{
		public ActiveStatementView(ActiveStatementVM viewModel)
		{
			this.InitializeComponent();

			this.DataContext = viewModel;
		}

		private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
		{
			if (e.Uri != null)
			{
				// Every navigation with a non-null URI is cancelled. A mailto or relative link is
				// simply dropped, while an absolute https link is started externally.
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
