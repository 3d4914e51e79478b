/*
 * Plain data holder for a partner: its address, the source of that address, its function and its
 * name. All are automatic properties, with no validation or change notification.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// EN : SYRANOR Partner
    /// </summary>
    public class JCCRACPartner : REQObject
    {
        /// <summary>
        /// EN : Class constructor
        /// </summary>
        public JCCRACPartner()
        {
        }

        /// <summary>
        /// The address is kept as an REQAddress object, while its source is plain text.
        /// </summary>
        public REQAddress Address 
        { 
            get; 
            set; 
        }

        public string AdressSource 
        { 
            get; 
            set; 
        }

        public string FunctionPartner 
        { 
            get;
            set;
        }

        public string Name 
        { 
            get; 
            set; 
        }
    }
}
