using System;
using System.IO;
using System.Reflection;


namespace Bravinex.AssetInventoryDataAccess.Tools
{
	public static class Logger
    {
        static readonly object LogSyncObject = new object();

        #region Public methods

        public static void WriteDebugLog(string text)
        {
            WriteLog(GetDebugLogFilePath(), text);
        }

        public static void WriteErrorLog(string text)
        {
            WriteLog(GetErrorLogFilePath(), text);
        }

        public static void WriteErrorLog(Exception error)
        {
            WriteErrorLog(error.ToString());
        }

        #endregion
        #region Private methods


        private static void WriteLog(string filePath, string text)
        {
            lock (LogSyncObject)
            {
                var fullText = string.Format("{0}: {1}", DateTime.Now.ToString("HH:mm:ss"), text);
                CreateLogsFolderIfNotExist();

                using (var writer = File.Exists(filePath) ? File.AppendText(filePath) : File.CreateText(filePath))
                {
                    writer.WriteLine(fullText);
                }
            }
        }

        private static string GetDebugLogFileName()
        {
            return string.Format("{0}_{1}_{2}.log", AssemblySimpleName, "Debug", FormattedDate);
        }

         private static string GetDebugLogFilePath()
         {
             return Path.Combine(CurrentDirectory, "Logs", GetDebugLogFileName());
         }

        private static string GetErrorLogFileName()
        {
            return string.Format("{0}_{1}_{2}.log", AssemblySimpleName, "Error", FormattedDate);
        }

        private static string GetErrorLogFilePath()
        {
            return Path.Combine(CurrentDirectory, "Logs", GetErrorLogFileName());
        }

        private static void CreateLogsFolderIfNotExist()
        {
            string folder = string.Empty;
            folder = @Path.Combine(CurrentDirectory, @"Logs");

            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
        }

        private static string AssemblySimpleName
        {
            get { return Assembly.GetExecutingAssembly().GetName().Name; }
        }

        private static string FormattedDate
        {
            get { return DateTime.Now.ToString("yyyy_MM_dd"); }
        }

        private static string CurrentDirectory
        {
            get { return Directory.GetCurrentDirectory(); }
        }

        #endregion

    }

}
