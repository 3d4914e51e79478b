/*
 * Supplies a corporation's director list. The base director collection model does the list
 * handling, and this subclass adds the title, the position-list key and the creation of a Director
 * for a chosen actor.
 */
using OBVATO.Core;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Crm.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class JCDirectorCollectionModel : JCBaseDirectorCollectionModel
    {
        public JCDirectorCollectionModel(DirectorCollection collection, bool showSaveCancel = false) : base(collection, showSaveCancel)
        {
        }
        public override string Name
        {
            get { return UIStrings.DirectorsTitle; }
        }

        /// <summary>
        /// A new Director starts with no backing data and is set up against the collection's parent
        /// corporation; this requires Collection to be a DirectorCollection.
        /// </summary>
        protected override BaseDirector CreateInstance(Actor actor)
        {
            Director director = new Director(null);
            InitializeInstance(director, actor, Directors.Parent as CorporationInfo);
            return director;
        }

        private DirectorCollection Directors
        {
            get { return Collection as DirectorCollection; }
        } 

        protected override string PositionListName
        {
            get { return "director_position"; }
        }
    }
}
