/*
 * Folder entry with an Id, a Name and an Identifier.
 */
namespace AlvoBex.Client
{
    public class FlatJaltetroFolderViewModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Identifier { get; set; }

        /// <summary>
        /// Returns Name, so formatting the folder as text shows its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

}
