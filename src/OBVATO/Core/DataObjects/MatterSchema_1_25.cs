/*
 * Schema step for the "matter" area, following MatterSchema_1_24, whose migration adds a number
 * expression named "JurisZone" derived from the existing "Dossier" expression. It loads all number
 * expressions. Only when none is named JurisZone and one named Dossier exists does it create
 * JurisZone with Dossier as its parent. When a progress object is given, its text is set at the
 * start and cleared at the end.
 */
using System.Linq;

using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Mise à jour de la table Matter.
    /// </summary>
    public sealed class MatterSchema_1_25 : Schema
    {
        #region Private members

        /// <summary>
        /// Backing field for Log, filled on first use.
        /// </summary>
        private Logger m_logger;

        #endregion Private members

        #region Constructor

        /// <summary>
        /// Constructeur.
        /// </summary>
        public MatterSchema_1_25()
            : base("matter")
        {
            this.AddParent("MatterSchema_1_24");
        }

        #endregion Constructor

        #region protected methods

        /// <summary>
        /// Returns the data-access object for this schema version, bound to the given storage.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema_1_25(storage);
        }

        /// <summary>
        /// Returns the first failing status from loading or saving, and Success when JurisZone
        /// already exists or Dossier is absent, so a second run writes nothing.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status ret = Status.Success;

            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            if (progress != null)
                progress.Reset("Creation sequence dossiers JurisZone");

            NumberExpressionCollection numberExpressions = new NumberExpressionCollection(context);
            // A failed load stops the migration before anything is written.
            ret = numberExpressions.Load();
            if (ret != Status.Success)
                return ret;

            // An existing JurisZone expression leaves the data untouched.
            if (numberExpressions.FirstOrDefault(x => x.Name == "JurisZone") == null)
            {
                NumberExpression dossierNumberExpression = numberExpressions.FirstOrDefault(x => x.Name == "Dossier");
                if (dossierNumberExpression != null)
                {
                    // ret receives the save status of the new expression, which targets Matter
                    // objects of the matter-types classification and takes Dossier as parent.
                    ret = new NumberExpression(context)
                    {
                        Name = "JurisZone",
                        ObjectClassId = ClassIds.Get(typeof(Matter)),
                        ClassDefSystemId = ClassificationSystemIds.MatterTypes,
                        ClassItemSystemId = 22,
                        Parent = dossierNumberExpression,
                        Comment = "Même que Dossier",
                    }.Save();

                    // On a failed save it returns at once, leaving the progress message in place.
                    if (ret != Status.Success)
                        return ret;
                }
            }

            // Clear message
            if (progress != null)
                progress.Reset(string.Empty);
            return ret;
        }

        #endregion protected methods

        #region Properties

        /// <summary>
        /// Logger interne.
        /// </summary>
        private Logger Log
        {
            // Creates the logger on the first read and reuses it afterwards.
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema_1_25");
                }
                return m_logger;
            }
        }

        #endregion Properties
    }
}
