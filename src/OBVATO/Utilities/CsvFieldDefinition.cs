/*
 * Describes one CSV column by name and zero-based position, plus a flag that CsvRow.ToString reads
 * to force quotes around that column's values.
 */
namespace OBVATO.Utilities
{
    public class CsvFieldDefinition
    {
        public CsvFieldDefinition( string name, int index, bool encloseField = false )
        {
            Name = name;
            Index = index;
            EncloseField = encloseField;
        }

        public string Name { get; private set; }
        public int Index { get; private set; }
        public bool EncloseField { get; set; }

        public bool IsEquivalent( CsvFieldDefinition field )
        {
            if ( field == null )
                return false;

            // The name comparison is ordinal and case-sensitive, so "Id" and "ID" are different
            // columns; EncloseField is ignored.
            if ( !Name.Equals( field.Name ) )
                return false;

            if ( Index != field.Index )
                return false;

            return true;
        }
    }
}
