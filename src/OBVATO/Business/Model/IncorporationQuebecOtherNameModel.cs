/*
 * Wraps one JCCRACOtherName for display with a read-only Name, and passes validation straight
 * through to the wrapped object.
 */
using OBVATO.Core.DataObjects;
using OBVATO.SYRANOR;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// One other name of a Quebec incorporation; the JCCRACOtherName validates itself.
    /// </summary>
    public class IncorporationQuebecOtherNameModel : JCBaseModel, IValidationManager
    {
        public IncorporationQuebecOtherNameModel(JCCRACOtherName otherName)
        {
            OtherName = otherName;
        }

        public JCCRACOtherName OtherName { get; private set; }

        public string Name
        {
            // There is no setter, so the name cannot be changed through this model.
            get { return OtherName.Name; }
        }

        public ValidationManager ValidationManager
        {
            get { return OtherName.ValidationManager; }
        }

        public bool IsValid()
        {
            return OtherName.IsValid();
        }
    }
}
