using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// A member of the board of a corporation (before the corporate actors), in a position of the board_position list.
    /// </summary>
    [Obsolete("Use CorpoActor instead.")]
    public class Administrator : BaseDirector
    {
        internal const int c_Type = 0;

        public Administrator(Context context = null) : base(context)
        {
        }

        public Administrator(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected internal override int DirectorType
        {
            get { return c_Type; }
        }

        protected override string PositionListName
        {
            get { return CorpoListTypes.BoardPosition; }
        }
    }
}
