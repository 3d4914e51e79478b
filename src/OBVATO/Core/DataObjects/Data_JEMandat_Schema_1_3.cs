using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Validation;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEMandat_Schema_1_3 : Schema
    {
        #region Constructors
        public Data_JEMandat_Schema_1_3()
                : base("data_je_mandat")
        {
            this.AddParent("Data_JEMandat_Schema_1_2");
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Gets an instance of the DataAccess for this schema.
        /// </summary>
        /// <param name="storage">The storage to use to get the instance.</param>
        /// <returns>An instance of the DataAccess</returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEMandat_Schema_1_3(storage);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Takes the necessary actions to upgrade the schema.
        /// </summary>
        /// <param name="storage">The storage in which to perform the upgrade.</param>
        /// <param name="progress">Used to report the progresss.</param>
        /// <returns>A Status indicating if the upgrade action was successful.</returns>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context
            {
                Storage = storage,
                CurrentUserCode = "jcupdate",
                Mode = ContextMode.Migration,
            };

            var resultStatus = base.Migrate(storage, progress);
            if (resultStatus != Status.Success)
            {
                return resultStatus;
            }


            var namesForIntervenorRoleItem = new ClassificationItemCreatorHelper(
                systemIdent: "FRMAS",
                displayValueFR: "Assigné(e) à la demande",
                displayValueEn: "Assigned to the request",
                itemSystemId: IntervenorRoleSystemIds.JurisMandatAssigne
                );

            var itemListDef = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, 
                ClassificationSystemIds.IntervenorRole, false);
            var itemForIntervenorRole = Data_JEContentieux_Schema_1_0.CreateClassificationItem(
                namesForIntervenorRoleItem,
                context,
                null,
                itemListDef,
                renameExistingOne: true
            );


            if (itemForIntervenorRole == null)
            {
                return Status.UnknownError;
            }
            resultStatus = itemForIntervenorRole.Save();

            if (resultStatus != Status.Success)
            {
                Log.Error("Unable to create the IntervenorRoleClassification - " + itemForIntervenorRole.Value.Values["fr"]);
                return resultStatus;
            }

            var namesForMatterStatus = new ClassificationItemCreatorHelper(
                displayValueFR: "Refusé",
                displayValueEn: "Decline",
                itemSystemId: 7
                );

            var itemListDefForMatterStatus = OBVATO.Core.BusinessTools.BTClassification.GetClassificationDef(context, 
                ClassificationSystemIds.MatterStatus, false);
            var itemForMatterStatus = Data_JEContentieux_Schema_1_0.CreateClassificationItem(
                namesForMatterStatus,
                context,
                null,
                itemListDefForMatterStatus,
                renameExistingOne: true
            );

            if (itemForMatterStatus == null)
            {
                return Status.UnknownError;
            }
            resultStatus = itemForMatterStatus.Save();

            if (resultStatus != Status.Success)
            {
                Log.Error("Unable to create the MatterStatus - " + itemForMatterStatus.Value.Values["fr"]);
                return resultStatus;
            }

            return BTIntervenor.SyncSystemIntervenorRoleDefs(context);
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the Logger to be used by this instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerNonUserCode]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger Log
        {
            get
            {
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEMandat_Schema_1_3");
                }
                return this.m_logger;
            }
        }
        #endregion

        #region Private Fields

        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("WelveVia Scripts", "1.0.0")]
        private Logger m_logger;

        #endregion
    }
}
