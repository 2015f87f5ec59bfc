using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Bravinex.Communicator.Client2.ViewModel.Controls
{
    /// <summary>
    /// Holds an image fetched from Url. Setting Url starts loading through SetImage.
    /// </summary>
    public class AsyncImage : DispatcherObject, INotifyPropertyChanged
    {
        private ImageSource _image;

        private bool _downloading;

        private int _progress;

        private Uri _url;
        private BitmapImage image;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>      
        /// The remote Url to the Image which will be downloaded Asynchronously .         
        /// </summary>     
        public Uri Url
        {
            get => _url;
            set
            {
                // Uri equality compares by value, so assigning an equal address raises no
                // notification.
                if (_url == value)
                {
                    return;
                }

                _url = value;
                OnPropertyChanged("Url");
                SetImage();
            }
        }

        /// <summary>
        /// Actual Image of Type ImageSource that has been downloaded.  
        /// Image cannot be downloaded unless a Url is set first.  
        /// </summary>     
        public ImageSource Image
        {
            get => _image; private set
            {
                _image = value;
                OnPropertyChanged("Image");
            }
        }

        /// <summary>
        /// Whether the Image is still being Downloaded(true) or has finished Downloading(false).        
        /// </summary>
        public bool IsDownloading
        {
            get => _downloading; private set
            {
                if (_downloading == value)
                {
                    return;
                }

                _downloading = value;
                OnPropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// The Progress that have currently been Downloaded(0%-100%). 
        /// Useful for Progressbar/Loading Animations while the Image is still Downloading.       
        /// </summary>
        public int Progress
        {
            get => _progress; set
            {
                if (_progress == value)
                {
                    return;
                }

                _progress = value;
                OnPropertyChanged("Progress");
            }
        }
        /// <summary>
        /// State is reset before the load is queued, so bindings show no image, 0 progress and
        /// downloading. Loading runs later on the application dispatcher.
        /// </summary>
        void SetImage()
        {
            Image = null;
            Progress = 0;
            IsDownloading = true;

            App.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                InitializeImage();
            }));
        }

        void InitializeImage()
        {
            try
            {
                // Create new BitmapImage
                image = new BitmapImage();
                image.DownloadProgress += OnDownloadProgress;
                image.DownloadFailed += OnDownloadOrDecodeFailed;
                image.DownloadCompleted += OnDownloadCompleted;
                image.DecodeFailed += OnDownloadOrDecodeFailed;

                // Begin InItialization
                image.BeginInit();

                // Decode to a Height of no more than 200 Pixels
                image.DecodePixelHeight = 200;

                // Source is the Url
                image.UriSource = _url;

                // Disable Caching
                image.CacheOption = BitmapCacheOption.None;
                // Reload always fetches from the server and bypasses the local cache.
                image.UriCachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.Reload);

                // End Initialization
                image.EndInit();

                Image = image;
            }
            catch
            {
                Image = null;
            }
        }

        void Cleanup()
        {
        }

        void OnDownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            // WPF reports progress as a percentage from 0 to 100.
            Progress = e.Progress;
        }

        void OnDownloadOrDecodeFailed(object sender, ExceptionEventArgs e)
        {
            IsDownloading = false;
            Image = null;
            Console.WriteLine(e.ErrorException);
            Cleanup();
        }

        void OnDownloadCompleted(object sender, EventArgs e)
        {
            IsDownloading = false;
            Cleanup();
        }

        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
