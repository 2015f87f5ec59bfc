namespace Bravinex.Communicator.Client2.Views.Conference
{
	using System;
	using System.Windows;

	public partial class ConferenceWindow2 : Window
	{
		/// <summary>
		/// RightRegionController sets the conference view model as DataContext after creating the
		/// window.
		/// </summary>
		public ConferenceWindow2()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Brings the open conference window to the front when another conference start arrives.
		/// </summary>
		public void ActivateWindow()
		{
			this.Show();
			if (this.WindowState == WindowState.Minimized)
			{
				this.WindowState = WindowState.Normal;
			}

			this.Activate();
		}

		/// <summary>
		/// Closing the window, by its close button or by the view model's close command, leaves the
		/// conference: the view model releases the devices and the connection.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			(this.DataContext as IDisposable)?.Dispose();
		}
	}
}
