/*
 * Plain data holder for a linked enterprise: its address and address source, the component and
 * resulting names, the official name, the start date, the status and the link type. It has no
 * validation or change notification.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.SYRANOR
{
    public class REQLinkedEntreprise : REQObject
    {
        public REQLinkedEntreprise()
        {
        }

        public REQAddress Address
        {
            get;
            set;
        }

        public string AddressSource
        {
            get;
            set;
        }

        public string Composante
        {
            get;
            set;
        }

        public string OfficialName
        {
            get;
            set;
        }

        public string Resultante
        {
            get;
            set;
        }

        /// <summary>
        /// The start date is kept as raw text and is not parsed into a DateTime.
        /// </summary>
        public string StartDate
        {
            get;
            set;
        }

        public string Status
        {
            get;
            set;
        }

        public string TypeLinkedEnterprise
        {
            get;
            set;
        }
    }
}
