using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Rapport : Liste de formulaire obligatoire
    /// </summary>
    public class RpMatterFormList
    {
        /// <summary>
        /// Construit le rapport
        /// </summary>
        /// <param name="itemIds">Identifiants des éléments de classification</param>
        /// <param name="matter">matter</param>
        public RpMatterFormList(IEnumerable<int> itemIds, Matter matter)
        {
            // Matter details come from a shared cache keyed on the matter id and its context, so
            // several reports built for the same matter reuse one lookup.
            Matter = RpMatterInfos.CreateWithCache(matter.Id, matter.Context);
            // The array is sized to the full id count before any lookup, so each classification
            // level keeps the index of its id even when an item can't be resolved.
            var nb = itemIds.Count();
            Classifications = new ClassificationItem[nb];


            // i advances for every id, found or not, so an unresolved id leaves a null hole at its
            // own position and the later levels do not shift down.
            int i = 0;
            foreach (int item in itemIds)
            {
                ClassificationItem classification = GetClassificationItem(item, matter.Context);
                // A null result leaves that slot null; GetClassificationDesc then gives an empty
                // string for the level and AllLevel skips it.
                if (classification != null)
                {
                    Classifications[i] = classification;
                }
                i++;
            }
        }

        #region Field

        internal RpMatterInfos Matter { get; set; }

        /// <summary>Identifiant</summary>
        public int MatterMatterId { get { return Matter.MatterId; } }

        /// <summary>Numéro</summary>
        public string MatterMatterNumber { get { return Matter.MatterNumber; } }

        /// <summary>Date d'ouverture du dossier</summary>
        public DateTime? MatterOpenDate { get { return Matter.OpenDate; } }

        /// <summary>Date de fermeture du dossier</summary>
        public DateTime? MatterEndDate { get { return Matter.EndDate; } }

        /// <summary>Identifiant du client</summary>
        public int MatterClientId { get { return Matter.ClientId; } }

        /// <summary>Nom du client</summary>
        public string MatterClientName { get { return Matter.ClientName; } }

        /// <summary>Numéro du client</summary>
        public string MatterClientNumber { get { return Matter.ClientNumber; } }

        /// <summary>Téléphone du client</summary>
        public string MatterClientPhone { get { return Matter.ClientPhone; } }

        /// <summary>Identifiant du responsable du dossier</summary>
        public int MatterERDId { get { return Matter.ERDId; } }

        /// <summary>Nom du responsable du dossier</summary>
        public string MatterERDName { get { return Matter.ERDName; } }

        /// <summary>Identifiant du responsable de la facturation du dossier</summary>
        public int MatterERCId { get { return Matter.ERCId; } }

        /// <summary>Nom du responsable de la facturation du dossier</summary>
        public string MatterERCName { get { return Matter.ERCName; } }

        /// <summary>Description du dossier</summary>
        public string MatterMatterDescription { get { return Matter.MatterDescription; } }

        /// <summary>Genre de dossier</summary>
        public string MatterMatterType { get { return Matter.MatterType; } }

        /// <summary>Mode d'imputation</summary>
        public string MatterPriceMode { get { return Matter.PriceMode; } }

        /// <summary>Id dossier d'imputation de type unemontant forfaitaire</summary>
        public int MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }

        /// <summary>Montant forfaitaire</summary>
        public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount; } }

        /// <summary>Notes du dossier</summary>
        public List<RpNoteRow> MatterNotes { get { return Matter.Notes; } }

        /// <summary>État</summary>
        public string MatterMatterState { get { return Matter.MatterState; } }

        /// <summary>Numéro de Bureau de crédit</summary>
        public int MatterInfoBureauId { get { return Matter.InfoBureauId; } }

        /// <summary>Identifiant dans le bureau de crédit</summary>
        public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }

        #endregion

        #region Classification

        /// <summary>
        /// Classification
        /// </summary>
        internal ClassificationItem[] Classifications { get; set; }

        /// <summary>
        /// Une valeur des items qui ne sont pas vides
        /// </summary>
        public string AllLevel => string.Join(" / ", Classifications.Where(x => x != null && x.Value != null));

        /// <summary>
        /// Value du premier niveau
        /// </summary>
        public string ItemLevel1 => GetClassificationDesc(1);

        /// <summary>
        /// Value du deuxième niveau
        /// </summary>
        public string ItemLevel2 => GetClassificationDesc(2);

        /// <summary>
        /// Value du troisième niveau
        /// </summary>
        public string ItemLevel3 => GetClassificationDesc(3);

        /// <summary>
        /// Value du quatrième niveau
        /// </summary>
        public string ItemLevel4 => GetClassificationDesc(4);

        /// <summary>
        /// Value du cinquième niveau
        /// </summary>
        public string ItemLevel5 => GetClassificationDesc(5);

        /// <summary>
        /// Value du sixième niveau
        /// </summary>
        public string ItemLevel6 => GetClassificationDesc(6);

        /// <summary>
        /// Value du septième niveau
        /// </summary>
        public string ItemLevel7 => GetClassificationDesc(7);

        /// <summary>
        /// Value du huitième niveau
        /// </summary>
        public string ItemLevel8 => GetClassificationDesc(8);

        /// <summary>
        /// Value du neuvième niveau
        /// </summary>
        public string ItemLevel9 => GetClassificationDesc(9);

        /// <summary>
        /// Levels are 1-based for the report fields and are turned into 0-based array indexes here,
        /// so ItemLevel1 reads Classifications[0]. A level past the end of the array, or an empty
        /// slot, gives an empty string rather than throwing.
        /// </summary>
        private string GetClassificationDesc(int level)
        {
            level--;
            if (level >= 0 && level < Classifications.Length)
            {
                ClassificationItem item = Classifications[level];
                // This assumes Value is not null for a stored item. AllLevel filters null values,
                // but this path does not.
                if (item != null) return item.Value.ToString();
            }
            return "";
        }

        #endregion

        /// <summary>
        /// Items are cached for 60 under a key that joins the report name, the id and the context.
        /// Two contexts with the same id therefore get separate entries, and the factory runs only
        /// on a cache miss.
        /// </summary>
        private ClassificationItem GetClassificationItem(int id, Context context)
        {
            string key = Singleton<JCCache>.Instance.ComputeKey(typeof(ClassificationItem), "MatterFormValidationReport" + id.ToString(), context);
            return Singleton<JCCache>.Instance.AddOrGetExisting(key, 60, () =>
            {
                return Singleton<ClassificationItemCreator>.Instance.Create(id, context);
            });
        }


    }

}
