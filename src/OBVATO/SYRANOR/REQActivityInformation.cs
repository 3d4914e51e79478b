using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// REQ Activity
    /// </summary>
    public class REQActivityInformation : REQActivity
    {
        /// <summary>
        /// EN : Class constructor
        /// </summary>
        public REQActivityInformation()
        {
        }

        /// <summary>
        /// EN : Gets or set the precision of the first activity
        /// </summary>
        public string Activity1Precision 
        { 
            // Free-text precision for the first activity; it is stored as given and nothing in
            // this class checks or limits it.
            get; 
            set; 
        }

        /// <summary>
        /// EN : Gets or set the precision of the second activity.
        /// </summary>
        public string Activity2Precision 
        { 
            // Free-text precision for the second activity, kept apart from the first so each
            // activity can carry its own precision.
            get; 
            set; 
        }

    }
}
