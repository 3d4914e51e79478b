using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Shorthand codes.
    /// </summary>
    public class StenographyCollection : BusinessObjectCollection<Stenography>
    {
        public StenographyCollection(Context context = null) : base(context)
        {
        }

        public StenographyCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Stenography> InstanceCreator
        {
            get { return Singleton<StenographyCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(Stenography instance)
        {
            if (Parent is Actor)
                instance.Actor = (Actor)Parent;
        }

        /// <summary>
        /// No other abbreviation of the collection has the code of this one (letter case ignored).
        /// </summary>
        public void ValidateDuplicates(Stenography stenography, ValidationResult result)
        {
            if (stenography == null || string.IsNullOrWhiteSpace(stenography.Code))
                return;
            string code = stenography.Code.Trim();
            if (this.Any(x => !ReferenceEquals(x, stenography) && !x.IsDeleted && string.Equals(x.Code?.Trim(), code, StringComparison.OrdinalIgnoreCase)))
                result.ErrorMessage = CoreStrings.ErrStenographyCodeDuplicate;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAStenography(Context.Storage);
        }
    }
}
