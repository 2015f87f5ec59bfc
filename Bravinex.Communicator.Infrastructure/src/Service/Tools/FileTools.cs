namespace Bravinex.Communicator.Infrastructure.Service.Tools
{
    public static class FileTools
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// A size in bytes as people read it, in steps of 1024: 512 gives "512 B", 1536 gives
        /// "1,5 KB" (with the current culture's decimal mark).
        /// </summary>
        public static string UserReadableFileSize(long bytes)
        {
            double size = bytes;
            int unit = 0;
            while (size >= 1024 && unit < Units.Length - 1)
            {
                size /= 1024;
                unit++;
            }

            return string.Format("{0:0.##} {1}", size, Units[unit]);
        }
    }
}
