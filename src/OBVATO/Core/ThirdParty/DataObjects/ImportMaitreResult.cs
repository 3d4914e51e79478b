using System.Collections.Generic;
using OBVATO.DataImporter;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// What a Maitre import read from the other system, to convert into the program's objects: the
    /// matter, its intervenors, its responsible lawyer and its client.
    /// </summary>
    public class ImportMaitreResult
    {
        public MaitreDossier Matter { get; set; }

        public List<MaitreContact> Intervenors { get; set; }

        /// <summary>
        /// The lawyer responsible for the matter.
        /// </summary>
        public MaitreAvocat ERD { get; set; }

        public MaitreClient Client { get; set; }
    }
}
