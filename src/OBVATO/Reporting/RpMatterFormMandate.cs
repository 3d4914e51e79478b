using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Rapport : Formulaire obligatoire
    /// </summary>
    public class RpMatterFormMandate
    {
        /// <summary>
        /// Construit le rapport
        /// </summary>
        /// <param name="matterId">Identifiant du dossier</param>
        /// <param name="context">Contexte</param>
        public RpMatterFormMandate(int matterId, Context context)
        {
            // The RpMatterInfos wrapper is built before the null check, so Matter is always set
            // even when the matter does not exist. In that case Answers stays null and the names
            // stay unset.
            Matter matter = Singleton<MatterCreator>.Instance.Create(matterId, context);
            Matter = new RpMatterInfos(matter);

            if (matter == null) return;
            Answers = new List<RpFormAnswerItem>();

            // Form answers are collected only for matters that carry multiple-forms metadata. For
            // any other matter Answers is an empty list, not null.
            var multipleMetadata = matter.MetaDataCollection.GetMetaData<MatterMultipleFormsBaseMetaData>();
            if (multipleMetadata != null)
            {
                foreach (var x in matter.MatterForms)
                {
                    var model = new MatterFormModel(x);
                    var comps = model.Items;
                    foreach (var y in comps)
                    {
                        GenerateAnswer(Answers, y);
                    }
                }
            }


            // The name comes from the matter responsible when one exists, and from the assigned
            // intervenor only when none does. Only the first intervenor with the role is used.
            var v1 = matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.MatterResponsible));
            if (v1 == null)
            {
                v1 = matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.JurisMandatAssigne));
            }
            if (v1 != null && v1.Actor != null)
            {
                JurisMandatAssigneeName = v1.Actor.DisplayName;
            }

            // An intervenor holding the role but with no Actor leaves the name null instead of
            // throwing.
            var v = matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.FormRequester));
            if (v != null && v.Actor != null)
            {
                ApplicantName = v.Actor.DisplayName;
            }
            var v2 = matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.FormApprove));
            if (v2 != null && v2.Actor != null)
            {
                ApprovingName = v2.Actor.DisplayName;
            }

        }

        /// <summary>
        /// Walks a form tree depth first and adds one row per non-section item in document order.
        /// Sections add no row of their own; each passes its children a copy of parentsSectionName
        /// with its label added, so every row below it records the section path above it.
        /// </summary>
        private void GenerateAnswer(List<RpFormAnswerItem> answers, MatterFormItemLinkCollectionItemModel item, List<string> parentsSectionName = null)
        {
            var link = item.FormItemLink;
            if (link == null) return;
            if (link.Type != FormItemTypes.Section)
            {
                answers.Add(new RpFormAnswerItem(item, parentsSectionName));
            }
            // The first call gets a fresh list. A section adds its label to a copy, so the label
            // reaches its own children only, not its later siblings.
            if (parentsSectionName == null)
            {
                parentsSectionName = new List<string>();
            }
            if (link.Type == FormItemTypes.Section)
            {
                parentsSectionName = new List<string>(parentsSectionName);
                parentsSectionName.Add(link.Label.Value);
            }
            
            foreach (var child in item.Childrens)
            {
                // A child is written out only when every one of its conditions passes against this
                // parent's answer. A child that fails any condition is skipped along with its
                // whole subtree.
                bool canValid = true;
                // Children with no conditions, or an empty condition list, are always included.
                if (child != null && child.FormItemLink.Conditions != null && child.FormItemLink.Conditions.Count() > 0)
                {
                    foreach (var condition in child.FormItemLink.Conditions)
                    {
                        var ok = condition.ValidateAnswer(item.Data as MatterFormItemLink);
                        if (!ok)
                        {
                            canValid = false;
                        }
                    }
                }
                if (canValid)
                {
                    GenerateAnswer(answers, child, parentsSectionName);
                }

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

        /// <summary>
        /// Nom de l'emprunteur
        /// </summary>
        public string ApplicantName { get; set; }

        /// <summary>
        /// Nom du requérant
        /// </summary>
        public string ApprovingName { get; set; }

        /// <summary>
        /// Nom de l'intervenant lié
        /// </summary>
        public string JurisMandatAssigneeName { get; set; }

        /// <summary>
        /// Liste des réponses
        /// </summary>
        public List<RpFormAnswerItem> Answers { get; set; }

        #endregion

    }
    /// <summary>
    /// Impression des ligne de réponses
    /// </summary>
    public class RpFormAnswerItem
    {
        /// <summary>
        /// Construit un élément
        /// </summary>
        /// <param name="item"></param>
        /// <param name="parentsName"></param>
        public RpFormAnswerItem(MatterFormItemLinkCollectionItemModel item, List<string> parentsName = null)
        {
            // Title and label items produce a row with no question, answer or section, because the
            // constructor returns before filling any field.
            var link = item.FormItemLink;
            if (link == null || link.Type == FormItemTypes.Label || link.Type == FormItemTypes.Label) return;
            // Section names fill the levels in order from outermost down. Beyond nine, every
            // further name overwrites TenSection, so only the last one survives. For example, with
            // 12 names TenSection holds the 12th.
            if (parentsName != null && parentsName.Count > 0)
            {
                foreach (var parentsNameItem in parentsName)
                {
                    // Each slot is tested for an empty value, not for null. An empty section label
                    // leaves its slot free, so the next name moves up into it.
                    if (string.IsNullOrEmpty(FirstSection))
                    {
                        FirstSection = parentsNameItem;
                    }
                    else if (string.IsNullOrEmpty(SecondSection))
                    {
                        SecondSection = parentsNameItem;
                    }
                    else if (string.IsNullOrEmpty(ThirdSection))
                    {
                        ThirdSection = parentsNameItem;
                    }
                    else if (string.IsNullOrEmpty(FourthSection))
                    {
                        FourthSection = parentsNameItem;
                    }
                    else if (string.IsNullOrEmpty(FiveSection))
                    {
                        FiveSection = parentsNameItem;
                    }
                    else if (string.IsNullOrEmpty(SixSection))
                    {
                        SixSection = parentsNameItem;
                    }
                    else if (string.IsNullOrEmpty(SevenSection))
                    {
                        SevenSection = parentsNameItem;
                    }
                    else if (string.IsNullOrEmpty(EigthSection))
                    {
                        EigthSection = parentsNameItem;
                    }
                    else if (string.IsNullOrEmpty(NineSection))
                    {
                        NineSection = parentsNameItem;
                    }
                    else
                    {
                        TenSection = parentsNameItem;
                    }
                }
            }
            // Intervenor answers are formatted from the stored link answer with the context. Every
            // other type uses the item's own formatter.
            if(link.Type == FormItemTypes.Intervenor)
            {
                Answer = BTForm.FormatIntervenorAnswer(item.Link.Answer, item.Context);
            }
            else
            {
                Answer = item.FormatAnswer();
            }
            Question = link.Label.Value;
        }
        /// <summary>
        /// 1er niveau de sous-parties dans lequel se trouve la question/réponse
        /// </summary>
        public string FirstSection { get; set; }

        /// <summary>
        /// 2eme niveau de sous-parties dans lequel se trouve la question/réponse
        /// </summary>
        public string SecondSection { get; set; }

        /// <summary>
        /// 3eme niveau de sous-parties dans lequel se trouve la question/réponse
        /// </summary>
        public string ThirdSection { get; set; }

        /// <summary>
        /// 4eme niveau de sous-parties dans lequel se trouve la question/réponse
        /// </summary>
        public string FourthSection { get; set; }

        /// <summary>
        /// 5eme niveau de sous-parties dans lequel se trouve la question/réponse
        /// </summary>
        public string FiveSection { get; set; }

        /// <summary>
        /// 6eme niveau de sous-parties dans lequel se trouve la question/réponse
        /// </summary>
        public string SixSection { get; set; }

        /// <summary>
        /// 7eme niveau de sous-parties dans lequel se trouve la question/réponse
        /// </summary>
        public string SevenSection { get; set; }

        /// <summary>
        /// 8eme niveau de sous-parties dans lequel se trouve la question/réponse
        /// </summary>
        public string EigthSection { get; set; }

        /// <summary>
        /// 9eme niveau de sous-parties dans lequel se trouve la question/réponse
        /// </summary>
        public string NineSection { get; set; }

        /// <summary>
        /// 10eme niveau de sous-parties dans lequel se trouve la question/réponse
        /// </summary>
        public string TenSection { get; set; }

        /// <summary>
        /// Réponse
        /// </summary>
        public string Answer { get; set; }
        /// <summary>
        /// Question
        /// </summary>
        public string Question { get; set; }
    }
}
