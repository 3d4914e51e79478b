/*
 * Pairs a relation id and numeric type with a dictionary of string descriptions.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Conflict.Data
{
    public class ConflictRelation
    {
        public int Id { get; set; }
        public int Type { get; set; }
        public Dictionary<string,string> Description { get; set; }
    }
}
