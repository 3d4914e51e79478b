/*
 * Holds only the address string for the import endpoint and makes no calls.
 */
namespace AlvoBex.Client
{
    public class ATJaltetroImport
    {
        public const string c_JaltetroImportURL = "api/jaltetro_import";
    }
}
