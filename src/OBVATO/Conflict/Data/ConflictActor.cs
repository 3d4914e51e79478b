/*
 * Holds one actor's conflict data: name, address, numeric type, alternate names, metadata text and
 * an optional start date.
 */
using System;

namespace OBVATO.Conflict.Data
{
    public class ConflictActor
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public int Type { get; set; }
        public string[] OtherNames { get; set; }
        public string MetaData { get; set; }
        public DateTime? StartDate { get; set; }
    }
}
