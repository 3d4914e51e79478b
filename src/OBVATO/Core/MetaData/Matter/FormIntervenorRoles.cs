/*
 * A metadata object holding a list of intervenor role entries, each pairing a form role id with an
 * optional judicial role id and two mandatory flags. The factory delegate returns a new instance
 * whose Roles is null until assigned.
 */
using System.Collections.Generic;

namespace OBVATO.Core.MetaData.Matter
{
    public class FormIntervenorRoles : BaseMetaData
    {
        public List<FormIntervenorRole> Roles { get; set; }
    }

    public class FormIntervenorRole
    {
        public int FormIntervenorRoleId { get; set; }
        public int? JudicialIntervenorRoleId { get; set; }
        public bool AttributionIsMandatory { get; set; }
        public bool ConversionIsMandatory { get; set; }
    }

    public class FormIntervenorRolesFactory : MetaDataFactoryRegister<FormIntervenorRoles>
    {
        public FormIntervenorRolesFactory()
            : base(delegate
            {
                return new FormIntervenorRoles();
            })
        {

        }
    }
}
