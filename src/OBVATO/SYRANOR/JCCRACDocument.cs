using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// EN : SYRANOR Document
    /// </summary>
    public class JCCRACDocument : REQObject
    {
        /// <summary>
        /// EN : Class constructor
        /// </summary>
        public JCCRACDocument()
        {
        }

        /// <summary>
        /// Kept as text rather than a DateTime, so no date parsing or format check happens when it
        /// is set.
        /// </summary>
        public string DateOfProcess 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Document type as plain text; no set of allowed values is enforced here.
        /// </summary>
        public string Type 
        { 
            get; 
            set; 
        }
    }
}
