using System.Collections.Generic;

namespace OBVATO.Core
{
    /// <summary>
    /// One object found related to another (by a relation finder): the related object, its id and
    /// class, what kind of object it is, its name and how it is related.
    /// </summary>
    public class DataRelation
    {
        public object Ref { get; set; }
        public int ObjectId { get; set; }
        public int ClassId { get; set; }
        public string ObjectReference { get; set; }
        public string Name { get; set; }
        public List<string> Relations { get; set; }
    }
}
