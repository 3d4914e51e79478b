using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Attributs d'un JaltetroFolder
    /// </summary>
    public enum JaltetroFolderAttributes
    {
        Name,

        ObjectClassId,

        ObjectId,

        Identifier,
    }

    /// <summary>
    /// Attributs d'un repporting dossiers
    /// </summary>
    public enum JaltetroFolderReportAttributes
    {
        Name,

        ObjectClassId,

        ObjectId,

        ContainsFolder,

        ContainsFile,

        HasMatch,

        ParentId,

        Identifier,
    }
}
