using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// An officer of a corporation (before the corporate actors), in a position of the director_position list.
    /// </summary>
    [Obsolete("Use CorpoActor instead.")]
    public class Director : BaseDirector
    {
        internal const int c_Type = 1;

        public Director(Context context = null) : base(context)
        {
        }

        public Director(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected internal override int DirectorType
        {
            get { return c_Type; }
        }

        protected override string PositionListName
        {
            get { return CorpoListTypes.DirectorPosition; }
        }
    }
}
