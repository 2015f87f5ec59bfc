/*
 * Reads and writes rows of an installer package's Property table through SQL queries, opening the
 * package read-only for Get and in direct mode for Set.
 */
using Microsoft.Deployment.WindowsInstaller;

namespace Bravinex.Communicator.Server
{
    public class MSIPropertyTable
    {
        public static string Get(string msi, string name)
        {
            using (Database database = new Database(msi))
            using (Record record = new Record(name))
            {
                return database.ExecuteScalar("SELECT `Value` FROM `Property` WHERE `Property` = ?", record) as string;
            }
        }

        public static void Set(string msi, string name, string value)
        {
            using (Database database = new Database(msi, DatabaseOpenMode.Direct))
            using (Record record = new Record(value, name))
            {
                // The record's fields fill the placeholders in order, value then name; an unknown
                // property name updates no row and adds none.
                database.Execute("UPDATE `Property` SET `Value` = ? WHERE `Property` = ?", record);
            }
        }
    }
}
