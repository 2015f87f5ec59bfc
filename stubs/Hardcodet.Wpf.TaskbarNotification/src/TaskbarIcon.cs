// Stand-in for Hardcodet.Wpf.TaskbarNotification's TaskbarIcon: an element declared in a window
// (it draws nothing there) that keeps an icon in the Windows notification area through Windows
// Forms' NotifyIcon: IconSource is its image, ToolTipText its tooltip, ShowBalloonTip shows a real
// Windows balloon, a left click runs LeftClickCommand, a double click DoubleClickCommand, a right
// click opens the element's ContextMenu. The icon shows while the element's Visibility is Visible
// and goes with Dispose or the end of the application.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Forms = System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register(
            nameof(IconSource), typeof(ImageSource), typeof(TaskbarIcon),
            new PropertyMetadata(null, (d, e) => ((TaskbarIcon)d).SetIcon((ImageSource)e.NewValue)));

        public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register(
            nameof(ToolTipText), typeof(string), typeof(TaskbarIcon),
            new PropertyMetadata(string.Empty, (d, e) => ((TaskbarIcon)d).SetToolTip((string)e.NewValue)));

        public static readonly DependencyProperty LeftClickCommandProperty = DependencyProperty.Register(
            nameof(LeftClickCommand), typeof(ICommand), typeof(TaskbarIcon), new PropertyMetadata(null));

        public static readonly DependencyProperty DoubleClickCommandProperty = DependencyProperty.Register(
            nameof(DoubleClickCommand), typeof(ICommand), typeof(TaskbarIcon), new PropertyMetadata(null));

        private readonly Forms.NotifyIcon notifyIcon = new Forms.NotifyIcon();
        private System.Drawing.Icon icon;

        public TaskbarIcon()
        {
            this.notifyIcon.MouseClick += this.OnMouseClick;
            this.notifyIcon.MouseDoubleClick += this.OnMouseDoubleClick;
            this.notifyIcon.Visible = true;
            this.Dispatcher.ShutdownStarted += (s, e) => this.Dispose();
        }

        public ImageSource IconSource
        {
            get => (ImageSource)this.GetValue(IconSourceProperty);
            set => this.SetValue(IconSourceProperty, value);
        }

        public string ToolTipText
        {
            get => (string)this.GetValue(ToolTipTextProperty);
            set => this.SetValue(ToolTipTextProperty, value);
        }

        public ICommand LeftClickCommand
        {
            get => (ICommand)this.GetValue(LeftClickCommandProperty);
            set => this.SetValue(LeftClickCommandProperty, value);
        }

        public ICommand DoubleClickCommand
        {
            get => (ICommand)this.GetValue(DoubleClickCommandProperty);
            set => this.SetValue(DoubleClickCommandProperty, value);
        }

        /// <summary>
        /// Shows a Windows balloon tip at the icon (Windows decides how long it stays).
        /// </summary>
        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            var tipIcon = symbol == BalloonIcon.Info ? Forms.ToolTipIcon.Info
                : symbol == BalloonIcon.Warning ? Forms.ToolTipIcon.Warning
                : symbol == BalloonIcon.Error ? Forms.ToolTipIcon.Error
                : Forms.ToolTipIcon.None;
            this.notifyIcon.ShowBalloonTip(10000, title, message, tipIcon);
        }

        public void Dispose()
        {
            this.notifyIcon.Visible = false;
            this.notifyIcon.Dispose();
            this.ReleaseIcon();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == VisibilityProperty)
                this.notifyIcon.Visible = (Visibility)e.NewValue == Visibility.Visible;
        }

        private void SetToolTip(string text)
        {
            // Windows shows at most 63 characters.
            text = text ?? string.Empty;
            this.notifyIcon.Text = text.Length > 63 ? text.Substring(0, 63) : text;
        }

        /// <summary>
        /// Turns the image into a Windows icon (through a PNG of it).
        /// </summary>
        private void SetIcon(ImageSource source)
        {
            System.Drawing.Icon newIcon = null;
            if (source != null)
            {
                var bitmapSource = source as BitmapSource ?? Render(source);
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    stream.Position = 0;
                    using (var bitmap = new System.Drawing.Bitmap(stream))
                        newIcon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
                }
            }

            this.notifyIcon.Icon = newIcon;
            this.ReleaseIcon();
            this.icon = newIcon;
        }

        private void ReleaseIcon()
        {
            if (this.icon != null)
            {
                DestroyIcon(this.icon.Handle);
                this.icon.Dispose();
                this.icon = null;
            }
        }

        private static BitmapSource Render(ImageSource source)
        {
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
                context.DrawImage(source, new Rect(0, 0, 32, 32));
            var bitmap = new RenderTargetBitmap(32, 32, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        private void OnMouseClick(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button == Forms.MouseButtons.Left)
            {
                Execute(this.LeftClickCommand);
            }
            else if (e.Button == Forms.MouseButtons.Right && this.ContextMenu != null)
            {
                var menu = this.ContextMenu;
                if (menu.DataContext == null)
                    menu.DataContext = this.DataContext;
                menu.Placement = PlacementMode.MousePoint;
                menu.IsOpen = true;

                // The menu has to own the foreground, or it stays open after a click elsewhere.
                if (PresentationSource.FromVisual(menu) is HwndSource menuSource)
                    SetForegroundWindow(menuSource.Handle);
            }
        }

        private void OnMouseDoubleClick(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button == Forms.MouseButtons.Left)
                Execute(this.DoubleClickCommand);
        }

        private static void Execute(ICommand command)
        {
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr handle);
    }
}
