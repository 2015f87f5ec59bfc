/*
 * Exposes the running assembly, its version and its build time, each computed on first read and
 * then cached in a static field. The build time comes from reading the first 2048 bytes of the
 * assembly file and taking the linker timestamp from its PE header.
 */
using System;
using System.IO;
using System.Reflection;

namespace Bravinex.Communicator.Server
{
    public static class ApplicationInformation
    {
        private static Assembly executingAssembly;
        private static Version executingAssemblyVersion;
        private static DateTime? compileDate;

        public static Assembly ExecutingAssembly => executingAssembly ?? (executingAssembly = Assembly.GetExecutingAssembly());
        public static Version ExecutingAssemblyVersion => executingAssemblyVersion ?? (executingAssemblyVersion = ExecutingAssembly.GetName().Version);
        public static DateTime? CompileDate => compileDate ?? (compileDate = RetrieveLinkerTimestamp(ExecutingAssembly.Location)) ?? null;

        private static DateTime RetrieveLinkerTimestamp(string filePath)
        {
            byte[] data = new byte[2048];

            FileStream stream = null;
            try
            {
                stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                stream.Read(data, 0, 2048);
            }
            finally
            {
                stream?.Close();
            }

            // The 32-bit value at offset 60 gives the PE header's position, and the timestamp lies
            // 8 bytes past it; if that value were 128, bytes 136 to 139 would hold the seconds
            // since 1970.
            int pe = BitConverter.ToInt32(data, 60);

            DateTime before = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(BitConverter.ToInt32(data, pe + 8));

            // Turns the UTC timestamp into local time by adding the whole hours of the current
            // zone's offset at that moment.
            return before.AddHours(TimeZone.CurrentTimeZone.GetUtcOffset(before).Hours);
        }
    }
}
