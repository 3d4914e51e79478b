namespace OBVATO.ImportExport
{
    /// <summary>
    /// One step of a migration, run in turn by the Migrator: Validate first, then Import.
    /// </summary>
    public interface IImporter
    {
        string Description { get; }

        bool Validate();

        bool Import();
    }
}
