/*
 * Reports the executing assembly's version as text, either shortened to major and minor or in
 * full.
 */
using System;
using System.Reflection;

namespace Bravinex.Communicator.Client2.Tools
{
    public class ProgramInfo
    {
        public static string GetProgramVersionShort()
        {
            Version verison = Assembly.GetExecutingAssembly().GetName().Version;
            return String.Format("{0}.{1}", verison.Major, verison.Minor);
        }

        public static string GetProgramVersionFull()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
