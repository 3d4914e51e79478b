using System.Collections.Generic;

namespace OBVATO.Licensing
{
    /// <summary>
    /// Licensing data (version 1.0): the licensed modules of the client. It is cached as XML in the
    /// LICCache setting and carried inside a licensing package file.
    /// </summary>
    public class LicensingData1_0
    {
        public LicensingData1_0()
        {
            Modules = new List<LicensedModule1_0>();
        }

        public List<LicensedModule1_0> Modules { get; set; }
    }
}
