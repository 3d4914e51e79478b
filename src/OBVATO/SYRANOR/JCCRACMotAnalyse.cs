/*
 * Holds one analysed word of a name, its display order, type code and chosen precision.
 */
using System;

namespace OBVATO.SYRANOR
{
    public class JCCRACMotAnalyse : REQObject
    {
        public string Mot { get; set; }

        public short OrdrPresn { get; set; }

        public JCCRACMotPrecision SelectedPrecision { get; set; }

        public string Type { get; set; }
    }
}
