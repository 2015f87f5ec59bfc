namespace Bravinex.Communicator.Client2.Views.Statement
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Attached property that shows an HTML string in a WebBrowser, so the statement views can bind
	/// StatementVM.Text. The page is loaded with NavigateToString, which raises Navigating with no
	/// Uri, so the views' link handlers let it through.
	/// </summary>
	public static class WebBrowserHtml
	{
		public static readonly DependencyProperty HtmlProperty = DependencyProperty.RegisterAttached(
			"Html", typeof(string), typeof(WebBrowserHtml), new PropertyMetadata(null, OnHtmlChanged));

		public static string GetHtml(DependencyObject element)
		{
			return (string)element.GetValue(HtmlProperty);
		}

		public static void SetHtml(DependencyObject element, string value)
		{
			element.SetValue(HtmlProperty, value);
		}

		private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is WebBrowser browser)
			{
				// NavigateToString rejects null, so a cleared statement shows an empty page.
				browser.NavigateToString(e.NewValue as string ?? "<html></html>");
			}
		}
	}
}
