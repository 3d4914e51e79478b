/*
 * Wraps one answered question of a matter form, a MatterFormItemLink, for editing and validation.
 * The answer properties read and write through LinkAnswer, which attaches an empty answer object
 * to the link on first use. Each setter raises a change notification only when the stored value or
 * reference differs. The question's definition comes from FormItemLink, and AnswerIsEmpty uses its
 * Type to decide which answer field counts. Validators for Answer and Intervenors check required
 * answers and that client intervenors resolve to clients, and IsValid and FillErrorMsg extend the
 * item's own result with its child questions.
 */
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class MatterFormItemLinkCollectionItemModel : BusinessObjectModel
    {
        /// <summary>
        /// Cached wrapper, built lazily by the FormItemLink property.
        /// </summary>
        private FormItemLinkCollectionItemModel m_FormItemLink;

        /// <summary>
        /// Cache for IsCondition; stays null until the condition count has been queried.
        /// </summary>
        private bool? m_IsCondition;
        /// <summary>
        /// Cache for Childrens, built on first successful read.
        /// </summary>
        private MatterFormItemLinkCollectionModel m_Childrens;

        public MatterFormItemLinkCollectionItemModel(MatterFormItemLink link) : base(link)
        {
        }

        /// <summary>
        /// Each question type is judged by the field that stores its answer. Bool, Decimal and
        /// Integer count as empty when Answer does not parse, and date types use DateAnswer or
        /// DatesAnswers. Enumeration parses Answer into an id set, while Documents is empty only if
        /// both that set and ServiceDocs are empty. Category checks MultiAnswer when multiple
        /// selection is allowed and Answer otherwise. Any other type returns false, so
        /// ValidateAnswer never reports it as missing.
        /// </summary>
        public bool AnswerIsEmpty()
        {
            switch (FormItemLink.Type)
            {
                case FormItemTypes.Bool:
                    return !GetBoolAnswer().HasValue;
                case FormItemTypes.Date:
                case FormItemTypes.DateTime:
                case FormItemTypes.DateFromItemDate:
                    return !DateAnswer.HasValue;

                case FormItemTypes.Dates:
                    return DatesAnswers == null || DatesAnswers.Count() == 0;

                case FormItemTypes.Decimal:
                    return !GetDecimalAnswer().HasValue;

                case FormItemTypes.Enumeration:
                    var enumAnswer = BTForm.GetIntHashSetAnswer(Answer, Context);
                    return enumAnswer == null || enumAnswer.Count == 0;
                case FormItemTypes.Documents:
                    var documentsAnswer = BTForm.GetIntHashSetAnswer(Answer, Context);
                    return (documentsAnswer == null || documentsAnswer.Count == 0) && (ServiceDocs == null || ServiceDocs.Count == 0);
                case FormItemTypes.Intervenor:
                    return Intervenors == null || Intervenors.Count == 0;
                case FormItemTypes.Integer:
                    return !GetIntegerAnswer().HasValue;
                case FormItemTypes.Text:
                case FormItemTypes.RichText:
                    return string.IsNullOrEmpty(Answer);
                case FormItemTypes.Category:
                    return (FormItemLink.AllowMultiSelection) ? (MultiAnswer == null || MultiAnswer.Count == 0) : string.IsNullOrEmpty(Answer);
                default:
                    return false;
            }
        }

        #region Public Properties

        /// <summary>
        /// These id properties write straight through to the link; assigning an equal value raises
        /// no notification.
        /// </summary>
        public string GuidId
        {
            get { return Link.GUIDId; }
            set
            {
                if (Link.GUIDId != value)
                {
                    Link.GUIDId = value;
                    NotifyPropertyChanged("GuidId");
                }
            }
        }

        

        public int MatterFormId
        {
            get { return Link.MatterFormId; }
            set
            {
                if (Link.MatterFormId != value)
                {
                    Link.MatterFormId = value;
                    NotifyPropertyChanged("MatterFormId");
                }
            }
        }

        public int FormItemLinkId
        {
            get { return Link.FormItemLinkId; }
            set
            {
                if (Link.FormItemLinkId != value)
                {
                    Link.FormItemLinkId = value;
                    NotifyPropertyChanged("FormItemLinkId");
                }
            }
        }

        /// <summary>
        /// Wrapped once and then cached; while the link has no FormItemLink this returns null and
        /// tries again on the next read.
        /// </summary>
        public FormItemLinkCollectionItemModel FormItemLink
        {
            get
            {
                if (m_FormItemLink == null && Link.FormItemLink != null)
                {
                    m_FormItemLink = new FormItemLinkCollectionItemModel(Link.FormItemLink);
                }
                return m_FormItemLink;
            }
        }

        /// <summary>
        /// Raw string answer; the Get*Answer methods and BTForm.GetIntHashSetAnswer parse typed
        /// values out of it.
        /// </summary>
        public string Answer
        {
            get { return LinkAnswer.Answer; }
            set
            {
                if (LinkAnswer.Answer != value)
                {
                    LinkAnswer.Answer = value;
                    NotifyPropertyChanged("Answer");
                }
            }
        }

        public DateTime? DateAnswer
        {
            get { return LinkAnswer.DateAnswer; }
            set
            {
                if (LinkAnswer.DateAnswer != value)
                {
                    LinkAnswer.DateAnswer = value;
                    NotifyPropertyChanged("DateAnswer");
                }
            }
        }

        /// <summary>
        /// Arrays and lists are compared by reference, so changing entries of the existing array in
        /// place raises no DatesAnswers notification; the same holds for the list properties below.
        /// </summary>
        public DateTime?[] DatesAnswers
        {
            get { return LinkAnswer.DatesAnswers; }
            set
            {
                if (LinkAnswer.DatesAnswers != value)
                {
                    LinkAnswer.DatesAnswers = value;
                    NotifyPropertyChanged("DatesAnswers");
                }
            }
        }

        public List<FormDocumentData> ServiceDocs
        {
            get { return LinkAnswer.ServiceDocs; }
            set
            {
                if (LinkAnswer.ServiceDocs != value)
                {
                    LinkAnswer.ServiceDocs = value;
                    NotifyPropertyChanged("ServiceDocs");
                }
            }
        }

        public List<FormIntervenorData> Intervenors
        {
            get { return LinkAnswer.Intervenors; }
            set
            {
                if (LinkAnswer.Intervenors != value)
                {
                    LinkAnswer.Intervenors = value;
                    NotifyPropertyChanged("Intervenors");
                    // Missing actor names are filled in after the notification by editing the
                    // items of the newly assigned list in place, so listeners see the list before
                    // the names are set.
                    FixFormIntervenorDataWithoutActorName();
                }
            }
        }

        public List<string> MultiAnswer
        {
            get { return LinkAnswer.MultiAnswer; }
            set
            {
                if (LinkAnswer.MultiAnswer != value)
                {
                    LinkAnswer.MultiAnswer = value;
                    NotifyPropertyChanged("MultiAnswer");
                }
            }
        }

        /// <summary>
        /// Null when the link has no children or they are not a MatterFormItemLinkCollection;
        /// IsValid and FillErrorMsg then skip the children.
        /// </summary>
        public MatterFormItemLinkCollectionModel Childrens
        {
            get
            {
                if (m_Childrens == null
                    && Link.Children != null
                    && Link.Children as MatterFormItemLinkCollection != null)
                {
                    m_Childrens = new MatterFormItemLinkCollectionModel(Link.Children as MatterFormItemLinkCollection);
                }
                return m_Childrens;
            }
        }

        #endregion Public Properties
        #region Methods

        /// <summary>
        /// Parsed with bool.TryParse, so only "true" or "false" in any letter case yield a value;
        /// any other text, or null, yields null.
        /// </summary>
        public bool? GetBoolAnswer()
        {
            if (bool.TryParse(Answer, out bool result))
            {
                return result;
            }
            return null;
        }
      

        /// <summary>
        /// Parsed with the invariant culture and NumberStyles.Any, so "1,234.50" reads as 1234.50
        /// whatever the user's culture; text that does not parse yields null.
        /// </summary>
        public decimal? GetDecimalAnswer()
        {
            if (decimal.TryParse(Answer, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out decimal result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Unlike GetDecimalAnswer, this uses int.TryParse's default integer style with the current
        /// culture, so text such as "1,000" yields null.
        /// </summary>
        public int? GetIntegerAnswer()
        {
            if (int.TryParse(Answer, out int result))
            {
                return result;
            }
            return null;
        }

        /// <summary>
        /// Formatting is done by BTForm from the underlying link, not from this model's properties.
        /// </summary>
        public string FormatAnswer()
        {
            return BTForm.FormatAnswer(Link);
        }

        public bool IsCondition
        {
            get
            {
                // Computed once: it counts FormItemCondition rows whose FormItemId is this
                // question's form item, and it caches whether there is at least one. Later changes
                // to the conditions are not seen by this instance.
                if (!m_IsCondition.HasValue && Link != null && Link.FormItemLink != null)
                {
                    FormItemConditionCollection conditions = new FormItemConditionCollection(Context);
                    Criteria criteria = new Criteria();
                    criteria.Add(new Criterion(BusinessEntity.FormItemCondition, FormItemConditionAttributes.FormItemId, Link.FormItemLink.FormItemId));
                    m_IsCondition = conditions.QueryCount(criteria) > 0;
                }

                return m_IsCondition.Value;
            }
        }

        /// <summary>
        /// False when the model holds no MatterFormItemLink, which ValidateAnswer then treats as a
        /// hidden question.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (Link != null)
                {
                    return Link.IsVisible;
                }
                return false;
            }
        }

        

       

        /// <summary>
        /// The children's validation runs even when this item's own validation has already failed.
        /// </summary>
        public override bool IsValid()
        {
            var isValid = base.IsValid();
            if (Childrens != null && !Childrens.IsValid())
            {
                isValid = false;
            }
            return isValid;
        }
        #endregion Methods
        #region Protected Methods

        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("Answer", ValidateAnswer);
            ValidationManager.Register("Intervenors", ValidateIntervenorIsClient);
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            var conterIndex = "";
            base.FillErrorMsg(errors, errorLevel);
            // The child collection's message is requested with this question's label, or an empty
            // string when there is no label, and with an empty index string.
            var childrenErrorMsg = Childrens != null ? Childrens.GetCollectionErrorMsg((FormItemLink.Label != null ? FormItemLink.Label.Value : ""), conterIndex, errorLevel) : null;
            if (!String.IsNullOrEmpty(childrenErrorMsg))
            {
                // A line break is followed by four spaces so that child messages sit indented
                // under this question; for example "A\nB" becomes "A\n    B". The whole block is
                // then added as a single error entry.
                var messageSplit = childrenErrorMsg.Split('\n');
                childrenErrorMsg = string.Join("\n    ", messageSplit);
                errors.Add(childrenErrorMsg);
            }
        }

        private void ValidateAnswer(ValidationResult result)
        {
            // Only questions that are both required and visible are checked; the message names the
            // label, or uses an empty string when the label is missing.
            if (FormItemLink.IsRequired && IsVisible)
            {
                if (AnswerIsEmpty())
                {
                    result.ErrorMessage = string.Format(ModelStrings.ErrorFormAnswerRequired, (FormItemLink.Label != null ? FormItemLink.Label.Value : ""));
                }
            }
        }

        private void ValidateIntervenorIsClient(ValidationResult result)
        {
            // Only Intervenor questions with at least one intervenor are checked. Of those, only
            // intervenors whose RoleId is the client item of the intervenor-role classification
            // are tested. If that classification has no client item, nothing is reported.
            if(FormItemLink.Type == FormItemTypes.Intervenor && Intervenors != null && Intervenors.Count() > 0)
            {
                ClassificationDef cDefIntervenorRole = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.IntervenorRole);
                ClassificationItem clientClassif = cDefIntervenorRole.Items.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.Client);
                if (clientClassif != null)
                {
                    List<string> intervenorNameErrors = new List<string>();
                    foreach (FormIntervenorData item in Intervenors.Where(x => x.RoleId == clientClassif.Id))
                    {
                        Actor actor = null;
                        // A contact choice stores an external actor id, which is resolved to its
                        // actor first; an external actor with ActorId 0 leaves actor null.
                        if (item.ActorChoiceType == ActorChoiceType.Contact)
                        {
                            ExternalActor externalActor = Singleton<ExternalActorCreator>.Instance.Create(item.ActorId, Context);
                            if (externalActor != null && externalActor.ActorId != 0)
                            {
                                actor = Singleton<ActorCreator>.Instance.Create(externalActor.ActorId, Context);
                            }
                        }
                        else
                        {
                            actor = Singleton<ActorCreator>.Instance.Create(item.ActorId, Context);
                        }

                        // actor may be null here; the message then uses the stored ActorName
                        // instead of DisplayName.
                        if (BTActor.GetClientBO(actor) == null)
                        {
                            intervenorNameErrors.Add("L'intervenant " + (actor != null ? actor.DisplayName : item.ActorName) + " n'est pas client");
                        }
                    }
                    if (intervenorNameErrors.Count > 0)
                    {
                        // Every failing client intervenor is reported in one message, one per
                        // line.
                        result.ErrorMessage = String.Join(Environment.NewLine, intervenorNameErrors.ToArray());
                    }
                }
            }
        }

        private void FixFormIntervenorDataWithoutActorName()
        {
            // Only entries with an empty ActorName and a non-zero ActorId are touched. Contacts
            // take the external actor's ActorName and the others take the indexed actor's Name.
            // Entries that cannot be resolved keep their empty name.
            if (Intervenors != null && Intervenors.Count > 0 && Intervenors.Any(x => string.IsNullOrEmpty(x.ActorName) && x.ActorId != 0))
            {
                foreach (var item in Intervenors.Where(x => string.IsNullOrEmpty(x.ActorName) && x.ActorId != 0))
                {
                    if (item.ActorChoiceType == ActorChoiceType.Contact)
                    {
                        ExternalActor externalActor = Singleton<ExternalActorCreator>.Instance.Create(item.ActorId, Context);
                        if (externalActor != null)
                        {
                            item.ActorName = externalActor.ActorName;
                        }
                    }
                    else
                    {
                        IndexedActor actor = Singleton<IndexedActorCreator>.Instance.Create(item.ActorId, Context) as IndexedActor;
                        if (actor != null)
                        {
                            item.ActorName = actor.Name;
                        }
                    }
                }
            }
        }


        #endregion Protected Methods

        public MatterFormItemLink Link
        {
            // Null if Data is not a MatterFormItemLink.
            get { return Data as MatterFormItemLink; }
        }

        internal OBVATO.Core.MetaData.MatterFormBaseMetaData.MatterFormAnswer LinkAnswer
        {
            get
            {
                // Creates and attaches an empty answer the first time it is read, so the answer
                // properties never see a null answer object. Merely reading an answer therefore
                // leaves an answer object on the link.
                if (Link.Answer == null)
                {
                    Link.Answer = new OBVATO.Core.MetaData.MatterFormBaseMetaData.MatterFormAnswer();
                }
                return Link.Answer;
            }
        }
    }
}
