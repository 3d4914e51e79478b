/*
 * Flat code-table record: a Code, two description strings and an Actif flag, with no logic.
 */
using System;

namespace OBVATO.DataImporter
{
    public class MaitreCodeActivity
    {
        public string Code { get; set; }
        public string Descr { get; set; }
        public string DescrA { get; set; }
        public Boolean Actif { get; set; }
    }
}
