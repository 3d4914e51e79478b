/*
 * Declares a class with no members, so instances carry no data.
 */
namespace OBVATO.Reporting.Data.Utils
{
    public class RpBenchmark
    {
    }
}
