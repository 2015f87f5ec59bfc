/*
 * Shows the welcome message confirmation in a WebBrowser with a view model it creates itself. The
 * first navigation is allowed and every later one is cancelled inside the browser; http, https and
 * mailto targets are passed to Process.Start instead.
 */
using Bravinex.Communicator.Client2.ViewModel.WelcomeMessages;
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Bravinex.Communicator.Client2.Views.WelcomeMessage
{
    public partial class WelcomeMessageConfirmationView : UserControl
    {
        /// <summary>
        /// Stays true after the first Navigating event, so only that first navigation loads in the
        /// browser.
        /// </summary>
        private bool willNavigate = false;

        public WelcomeMessageConfirmationView()
        {
            InitializeComponent();
            this.DataContext = new WelcomeMessageConfirmationVM();
        }

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (!willNavigate)
            {
                willNavigate = true;
            }
            else
            {
                e.Cancel = true;
                // Other schemes and relative addresses are cancelled with nothing opened.
                if (e.Uri != null && IsExternalLink(e.Uri))
                {
                    ProcessStartInfo sInfo = new ProcessStartInfo(e.Uri.AbsoluteUri);
                    Process.Start(sInfo);
                }
            }
        }

        /// <summary>
        /// Only absolute addresses count, and the scheme test ignores case, so an upper-case HTTPS
        /// address passes.
        /// </summary>
        private static bool IsExternalLink(Uri uri)
        {
            if (!uri.IsAbsoluteUri)
            {
                return false;
            }

            return string.Equals(uri.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
                || string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
                || string.Equals(uri.Scheme, Uri.UriSchemeMailto, StringComparison.OrdinalIgnoreCase);
        }
    }
}
