using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Utils
{
    /// <summary>
    /// Interface pour gérer les classId periférique selon la classe utilisé. Ex. matterId qui permets d'associer les facture à un Dossier.
    /// </summary>
    public interface IClassIdUpdate
    {
        /// <summary>
        /// Mise à jour du class Id selon edition du pere
        /// </summary>
        Status Update(Context context, int oldClassId, int newClassId, int objectId, int? newObjectId);

        /// <summary>
        /// Suppression des ClassId selon ID du pere
        /// </summary>
        Status Delete(Context context, int classId, int objectId);
    }


}
