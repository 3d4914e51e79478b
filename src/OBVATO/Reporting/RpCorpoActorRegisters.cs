/*
 * Typed register section whose Registers sequence holds RpCorpoActorRegister rows, adding nothing.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Options;

namespace OBVATO.Reporting
{
    public class RpCorpoActorRegisters : RpCorpoRegistersSection<RpCorpoActorRegister>
    {
                
        public RpCorpoActorRegisters()
        {

        }

    }
}
