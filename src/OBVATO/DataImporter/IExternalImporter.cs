using System.Collections.Generic;
using System.IO;
using OBVATO.Core.DataObjects;

namespace OBVATO.DataImporter
{
    /// <summary>
    /// An importer of matters from another system's file: ImportMatter creates the matter and gives
    /// its id (0 when the file holds none).
    /// </summary>
    public interface IExternalImporter
    {
        string DisplayName { get; }
        string TypeName { get; }
        int ImportMatter(Stream fs, Context context);
        int ImportMatter(string filename, Context context, string output = null);
        bool CanListFiles { get; }
        List<ImporterFile> ListFiles(Context context);
    }
}
