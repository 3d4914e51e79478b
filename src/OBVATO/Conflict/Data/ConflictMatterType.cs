/*
 * Pairs a matter type id with a dictionary of string values.
 */
using System.Collections.Generic;

namespace OBVATO.Conflict.Data
{
    public class ConflictMatterType
    {
        public int Id { get; set; }
        public Dictionary<string, string> Value { get; set; }
    }
}
