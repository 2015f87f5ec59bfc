/*
 * Lists the two database back ends the data layer can target.
 */
namespace Bravinex.Communicator.DAL.Concrete
{
    public enum Provider
    {
        SqlCompact,
        PostgreSql
    }
}
