/*
 * One file or directory entry in an import tree, linked to its parent by ParentId and to an object
 * by ObjectClassId and ObjectId.
 */
using OBVATO.Utilities;
using System;

namespace AlvoBex.Client
{
    public class JaltetroImportViewModel: JCBaseModel
    {
        public int Id { get; set; }
        
        public bool IsDirectory { get; set; }

        /// <summary>
        /// Nullable, so an entry can have no parent.
        /// </summary>
        public int? ParentId { get; set; }

        public string Name { get; set; }

        public DateTime? FileCreated { get; set; }

        public DateTime? FileModified { get; set; }

        public long Size { get; set; }

        public int MappingState { get; set; }

        public int ObjectClassId { get; set; }

        public int ObjectId { get; set; }

    }
}
