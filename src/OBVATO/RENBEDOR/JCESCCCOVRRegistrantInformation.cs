/*
 * Holds a registrant's name, type and address as plain text, with no logic.
 */
using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.RENBEDOR
{
    public class JCESCCCOVRRegistrantInformation
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Address { get; set; }
    }
}
