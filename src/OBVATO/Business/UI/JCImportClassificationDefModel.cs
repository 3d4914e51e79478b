/*
 * Import models for a classification definition and a classification item. Each displays its
 * contract's French and English text joined by a slash. Their ValidateMapping overrides add
 * nothing to the result.
 */
using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.ImportExport.DataObjects;

namespace OBVATO.Business.UI
{
    public class JCImportClassificationDefModel : JCImportItemModel<DCClassificationDef>
    {
        public JCImportClassificationDefModel(DCClassificationDef dataContract, IdMapping dataMapping, OBVATO.ImportExport.ConverterContext context) : base(dataContract, dataMapping, context)
        {
        }

        public override string StringValue
        {
            get
            {
                // For example, ValueFR "Couleur" and ValueEN "Colour" give "Couleur/Colour". A
                // null part is concatenated as empty text, so a null ValueEN gives "Couleur/".
                return DataContract.Name.ValueFR + "/" + DataContract.Name.ValueEN;
            }
        }

        protected override void ValidateMapping(ValidationResult result)
        {
        }
    }

    public class JCImportClassificationItemModel : JCImportItemModel<DCClassificationItem>
    {
        public JCImportClassificationItemModel(DCClassificationItem dataContract, IdMapping dataMapping, OBVATO.ImportExport.ConverterContext context) : base(dataContract, dataMapping, context)
        {
        }

        public override string StringValue
        {
            get
            {
                // Same format as the definition, but read from the item's Value instead of Name.
                return DataContract.Value.ValueFR + "/" + DataContract.Value.ValueEN;
            }
        }

        protected override void ValidateMapping(ValidationResult result)
        {
        }
    }
}
