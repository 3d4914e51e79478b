/*
 * Gathers the answers of a matter form into a tree of plain data objects and reads them back by
 * dotted field path. SetFieldValue routes each answer by its field string. "JSON." paths become
 * FormMetaDataData entries, and intervenor items add FormIntervenorData tagged with a Link. Other
 * dotted paths find or create actors and child actors by Link, while undotted paths fill
 * form-level classifications, notes or FormLegalData properties by reflection. GetFieldValue
 * follows the same path rules to read a value, falling back to FormLegalData when no actor
 * matches, and SetActivityFieldValue appends one FormActivityData per call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MatterManager;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Root of the collected form data: form-level classification ids and notes, legal data, and
    /// the lists of actors, documents, metadata items, activities and intervenors that
    /// SetFieldValue fills.
    /// </summary>
    public class FormFieldData
    {
        /// <summary>
        /// Filled from undotted "Classifications" fields; only answers that parse as integers are
        /// added.
        /// </summary>
        public List<int> ClassificationItemIds { get; set; }
        /// <summary>
        /// Each entry has the form "label : formatted answer".
        /// </summary>
        public List<string> Notes { get; set; }

        private FormLegalData m_Legal;
        /// <summary>
        /// Created on first read, so GetFieldValue and SetFieldValue can reflect over it without a
        /// null check; assigning null only makes the next read create an empty instance.
        /// </summary>
        public FormLegalData Legal
        {
            get
            {
                if (m_Legal == null)
                {
                    m_Legal = new FormLegalData();
                }
                return m_Legal;
            }
            set
            {
                if (m_Legal != value)
                {
                    m_Legal = value;
                }
            }
        }
        
        private List<FormActorData> m_Actors;
        /// <summary>
        /// Top-level actors, matched to a path's first segment by Link, ignoring case.
        /// SetFieldValue adds one the first time a path names a first segment that no actor or
        /// intervenor has; the list is created on first read like Legal.
        /// </summary>
        public List<FormActorData> Actors
        {
            get
            {
                if (m_Actors == null)
                {
                    m_Actors = new List<FormActorData>();
                }
                return m_Actors;
            }
            set
            {
                if (m_Actors != value)
                {
                    m_Actors = value;
                }
            }
        }

        private List<FormDocumentData> m_Documents;
        /// <summary>
        /// GetFieldValue returns this list for the "Documents" field, while SetFieldValue leaves it
        /// untouched for that name.
        /// </summary>
        public List<FormDocumentData> Documents
        {
            get
            {
                if(m_Documents == null)
                {
                    m_Documents = new List<FormDocumentData>();
                }
                return m_Documents;
            }
            set
            {
                if (m_Documents != value)
                {
                    m_Documents = value;
                }
            }
        }

        private List<FormMetaDataData> m_MetaDataItems;
        /// <summary>
        /// One entry per "JSON.Class.Property" answer that SetFieldValue accepts.
        /// </summary>
        public List<FormMetaDataData> MetaDatasItems
        {
            get
            {
                if(m_MetaDataItems == null)
                {
                    m_MetaDataItems = new List<FormMetaDataData>();
                }
                return m_MetaDataItems;
            }
            set
            {
                if(m_MetaDataItems != value)
                {
                    m_MetaDataItems = value;
                }
            }
        }

        private List<FormActivityData> m_Activities;
        /// <summary>
        /// Appended to once per SetActivityFieldValue call.
        /// </summary>
        public List<FormActivityData> Activities
        {
            get
            {
                if (m_Activities == null)
                {
                    m_Activities = new List<FormActivityData>();
                }
                return m_Activities;
            }
            set
            {
                if (m_Activities != value)
                {
                    m_Activities = value;
                }
            }
        }

        private List<FormIntervenorData> m_Intervenors;
        /// <summary>
        /// Filled from intervenor-type answers. Their Link is the path's first segment, which lets
        /// later dotted paths with that prefix attach child actors to them.
        /// </summary>
        public List<FormIntervenorData> Intervenors
        {
            get
            {
                if (m_Intervenors == null)
                {
                    m_Intervenors = new List<FormIntervenorData>();
                }
                return m_Intervenors;
            }
            set
            {
                if(m_Intervenors != value)
                {
                    m_Intervenors = value;
                }
            }
        }

        /// <summary>
        /// Only the two plain lists are created here; the other collections and Legal are created
        /// by their getters when first read.
        /// </summary>
        public FormFieldData()
        {
            ClassificationItemIds = new List<int>();
            Notes = new List<string>();
        }

        /// <summary>
        /// Returns the value stored for a field path, or null when nothing matches. "Documents"
        /// returns the list, and "JSON." and "ACTIVITY." paths return null. A dotted path is
        /// resolved to an actor, and its last segment is read there; otherwise the name is read
        /// from Legal. Exceptions from reflection are caught, so a failed read also yields null.
        /// </summary>
        public object GetFieldValue(string field)
        {
            if(field.Equals("Documents", StringComparison.OrdinalIgnoreCase))
            {
                return Documents;
            }
            if(field.IndexOf("JSON.") == 0)
            {
                return null;
            }
            if(field.IndexOf("ACTIVITY.") == 0)
            {
                return null;
            }

            FormActorData actor = null;
            if(field.Contains("."))
            {
                // The first segment selects the actor by Link, and the last segment names the
                // property. With three or more segments the second selects the child by Link, so
                // "Client.Spouse.FirstName" reads FirstName on the child "Spouse" of "Client".
                string[] parts = field.Split('.');
                if(parts.Length > 1)
                {
                    // With no actor whose Link equals the first segment, actor stays null and the
                    // last segment is looked up on Legal instead, so "Unknown.CourtNumber" returns
                    // Legal.CourtNumber.
                    actor = Actors.FirstOrDefault(x => parts[0].Equals(x.Link, StringComparison.OrdinalIgnoreCase));
                    if(actor != null && parts.Length > 2)
                    {
                        // If the actor has no Children or no child with that Link, actor becomes
                        // null and the lookup also falls through to Legal.
                        actor = actor.Children?.FirstOrDefault(x => parts[1].Equals(x.Link, StringComparison.OrdinalIgnoreCase));
                    }
                    // Segments between the second and the last are not used; "A.B.C.D" reads D on
                    // child B of A.
                    field = parts[parts.Length-1];
                }
            }
            if(actor != null)
            {
                try
                {
                    string id;
                    // "Identifications[Passport]" returns the string stored under key "Passport",
                    // or "" when the key is absent, so an unanswered id reads as "" rather than
                    // null; "Classifications[...]" works the same way on the Classifications
                    // dictionary.
                    if (GetIdNumber(field, out id))
                    {
                        if(actor.Identifications.ContainsKey(id))
                        {
                            return actor.Identifications[id];
                        }
                        return "";
                    }
                    else if (GetClassicationValue(field, out id))
                    {
                        if (actor.Classifications.ContainsKey(id))
                        {
                            return actor.Classifications[id];
                        }
                        return "";
                    }
                    else
                    {
                        // Any other name is read as a public property of FormActorData by its
                        // exact, case-sensitive name. If none matches, control continues to the
                        // Legal lookup below, so an actor path can return a Legal property of the
                        // same name.
                        PropertyInfo pi = actor.GetType().GetProperty(field);
                        if (pi != null)
                        {
                            return pi.GetValue(actor);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Reached when no actor matched or the actor had no such property.
            if(Legal != null)
            {
                try
                {
                    PropertyInfo pi = Legal.GetType().GetProperty(field);
                    if (pi != null)
                    {
                        return pi.GetValue(Legal);
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one FormActivityData from a dotted path of at least two segments: the second is
        /// the definition code and a non-empty third is parsed as the duration. For example
        /// "ACTIVITY.HEAR.30" with two dates gives DefinitionCode "HEAR", Duration 30, Start the
        /// first date and End the last. A non-numeric third segment makes Convert.ToInt32 throw,
        /// and nothing is added.
        /// </summary>
        public void SetActivityFieldValue(string field, List<DateTime?> dates, string label, bool allowTime)
        {
            string[] parts = field.Split('.');
            if(parts.Length == 0)
            {
                return;
            }
            FormActivityData ac = new FormActivityData();
            ac.DefinitionCode = parts[1];
            if(parts.Length > 2 && !string.IsNullOrEmpty(parts[2]))
            {
                ac.Duration = Convert.ToInt32(parts[2]);
            }
            // With one date only Start is set; with none, both Start and End stay null. dates
            // itself must not be null.
            if (dates.Count > 0)
            {
                ac.Start = dates.First();
                if(dates.Count > 1)
                {
                    ac.End = dates.Last();
                }
            }
            ac.Description = label;
            ac.AllowTime = allowTime;

            Activities.Add(ac);
        }

        /// <summary>
        /// Stores one form answer under the given field path. The link, its FormItemLink, FormItem
        /// and Answer are dereferenced before any try block, so they must not be null. The branch
        /// order matters: "Documents" is ignored, a "JSON." prefix wins over the intervenor item
        /// type, and the intervenor type wins over ordinary dotted-path handling.
        /// </summary>
        public void SetFieldValue(string field, MatterFormItemLink matterFormItemLink)
        {
            FormItemLink itemLink = matterFormItemLink.FormItemLink;
            FormItem item = itemLink.FormItem;
            FormItemTypes itemType = item.ItemType;
            OBVATO.Core.MetaData.MatterFormBaseMetaData.MatterFormAnswer answer = matterFormItemLink.Answer;
            string sAnswer = answer.Answer;
            if (field.Equals("Documents", StringComparison.OrdinalIgnoreCase))
            {
            }
            else if (field.IndexOf("JSON.") == 0)
            {
                // Exactly three segments are needed and any other count drops the answer.
                // "JSON.CustomMetaData.Amount" gives ClassName "CustomMetaData" and PropertyName
                // "Amount"; that class name, compared case-sensitively, turns on the
                // classification integer handling in SetAnswer.
                string[] parts = field.Split('.');
                if (parts.Length != 3)
                {
                    return;
                }
                FormMetaDataData jsonFormData = new FormMetaDataData();
                jsonFormData.ClassName = parts[1];
                jsonFormData.PropertyName = parts[2];
                jsonFormData.SetAnswer(matterFormItemLink, parts[1].Equals("CustomMetaData"));
                MetaDatasItems.Add(jsonFormData);
            }
            else if (itemType == FormItemTypes.Intervenor)
            {
                // Only the first segment is used: every intervenor in the answer gets it as Link,
                // so "Party.X" tags them all "Party". They are appended as they are, so answering
                // the same item twice adds them twice.
                string[] iParts = field.Split('.');
                foreach (var intervenor in matterFormItemLink.Answer.Intervenors)
                {
                    intervenor.Link = iParts[0];    
                }
                Intervenors.AddRange(matterFormItemLink.Answer.Intervenors);
            }
            else if (field.Contains("."))
            {
                string[] parts = field.Split('.');
                if (parts.Length > 1)
                {
                    bool done = false;
                    // The first segment is resolved in order: an actor with that Link, then
                    // intervenors with that Link, then a newly created actor.
                    FormActorData actor = Actors.FirstOrDefault(x => parts[0].Equals(x.Link, StringComparison.OrdinalIgnoreCase));
                    if (actor == null)
                    {
                        // When intervenors carry the Link, the second segment names an actor under
                        // them, and the same instance is shared by every matching intervenor. With
                        // two intervenors linked "Party" and the path "Party.Lawyer.FirstName",
                        // the first intervenor's child "Lawyer" is found or created, then added to
                        // the second intervenor's Children when missing, so one answer updates
                        // both.
                        if (Intervenors.Any(x => parts[0].Equals(x.Link, StringComparison.OrdinalIgnoreCase)))
                        {
                            foreach (var v in Intervenors.Where(x => parts[0].Equals(x.Link, StringComparison.OrdinalIgnoreCase)))
                            {
                                if(actor == null)
                                {
                                    actor = v.Children?.FirstOrDefault(x => parts[1].Equals(x.Link, StringComparison.OrdinalIgnoreCase));
                                    if(actor == null)
                                    {
                                        actor = new FormActorData() { Link = parts[1] };
                                    }
                                }
                                // The actor found or created is added as a child when the
                                // intervenor doesn't hold it yet.
                                if(v.Children == null)
                                {
                                    v.Children = new List<FormActorData>();
                                }
                                if(!v.Children.Contains(actor))
                                {
                                    v.Children.Add(actor);
                                }
                            }
                            // done skips the generic child step below, since this branch has
                            // already moved down to the child actor.
                            done = true;
                        }
                        else
                        {
                            // The new actor is kept in Actors with the first segment as Link, so
                            // later fields with the same prefix reuse it.
                            actor = new FormActorData() { Link = parts[0] };
                            Actors.Add(actor);
                        }
                    }
                    // With three or more segments, the second names a child of the actor, created
                    // on demand; as in GetFieldValue, middle segments after the second are
                    // ignored.
                    if (!done && parts.Length > 2)
                    {
                        if (actor.Children == null)
                        {
                            actor.Children = new List<FormActorData>();
                        }
                        FormActorData child = actor.Children.FirstOrDefault(x => parts[1].Equals(x.Link, StringComparison.OrdinalIgnoreCase));
                        if (child == null)
                        {
                            child = new FormActorData() { Link = parts[1] };
                            actor.Children.Add(child);
                        }
                        actor = child;
                    }
                    try
                    {
                        // The property name is tested against the branches below in order: keyed
                        // identifications and classifications come first, then the bracketless
                        // names, then reflection.
                        string field2 = parts.Last();
                        bool noteTransfered = false;
                        string value;
                        // "Identifications[Passport]" stores the raw answer text under key
                        // "Passport", replacing any earlier value.
                        if (GetIdNumber(field2, out value))
                        {
                            actor.Identifications[value] = sAnswer;
                        }
                        else if (GetClassicationValue(field2, out value))
                        {
                            actor.Classifications[value] = sAnswer;
                        }
                        else if (field2.StartsWith("Classifications", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A "Classifications" name without a valid bracketed key lands here
                            // and appends ids: every numeric entry of a multi-answer or, when
                            // there is none, the single answer if it is numeric. Non-numeric
                            // entries are skipped, and repeated answers add duplicate ids.
                            int ivi;
                            if(answer.MultiAnswer != null && answer.MultiAnswer.Any())
                            {
                                foreach (string c in answer.MultiAnswer)
                                {
                                    if (!string.IsNullOrEmpty(c) && int.TryParse(c, out ivi))
                                    {
                                        actor.ClassificationItemIds.Add(ivi);
                                    }
                                }
                            }
                            else if(!string.IsNullOrEmpty(sAnswer) && int.TryParse(sAnswer, out ivi))
                            {
                                actor.ClassificationItemIds.Add(ivi);
                            }
                        }
                        else if (field2.StartsWith("Notes", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // noteTransfered keeps the IsNoteTransfer step below from adding the
                            // same note a second time.
                            actor.Notes.Add(string.Format("{0} : {1}", item.Label.Value, BTForm.FormatAnswer(matterFormItemLink)));
                            noteTransfered = true;
                        }
                        else if(field2.StartsWith("Gender", StringComparison.InvariantCultureIgnoreCase))
                        {
                            int iv;
                            // A numeric answer is cast to Gender; an empty or non-numeric answer
                            // leaves Gender unchanged.
                            if (!string.IsNullOrEmpty(sAnswer) && int.TryParse(sAnswer, out iv))
                            {
                                actor.Gender = (Gender)iv;
                            }
                        }
                        else if (field2.StartsWith("Language", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!string.IsNullOrEmpty(sAnswer))
                            {
                                // Codes and English or French language names are accepted after
                                // lowercasing and trimming, so " English " becomes "en" and
                                // "Français" becomes "fr". Any other text leaves Language
                                // unchanged.
                                string l = sAnswer.ToLower().Trim();
                                if (l == "en" || l.Equals("anglais", StringComparison.InvariantCultureIgnoreCase) ||
                                    l.Equals("english", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    actor.Language = "en";
                                }
                                else if (l == "fr" || l.Equals("francais", StringComparison.InvariantCultureIgnoreCase) ||
                                    l.Equals("français", StringComparison.InvariantCultureIgnoreCase) ||
                                    l.Equals("french", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    actor.Language = "fr";
                                }
                            }
                        }
                        else if (field2.StartsWith("Title", StringComparison.InvariantCultureIgnoreCase))
                        {
                            int iv;
                            // Only a numeric answer sets Title; otherwise it keeps its previous
                            // value.
                            if (!string.IsNullOrEmpty(sAnswer) && int.TryParse(sAnswer, out iv))
                            {
                                actor.Title = iv;
                            }
                        }
                        else
                        {
                            // Other names set a FormActorData property with the exact name by
                            // reflection. A non-string answer object is converted with ToString
                            // when the property is a string. Other type mismatches make SetValue
                            // throw; the catch then leaves the actor unchanged and also skips the
                            // note transfer below.
                            PropertyInfo pi = actor.GetType().GetProperty(field2);
                            if (pi != null)
                            {
                                object value2 = BTForm.GetAnswerObject(matterFormItemLink);
                                if (value2 != null && pi.PropertyType == typeof(string) && value2.GetType() != typeof(string))
                                {
                                    value2 = value2.ToString();
                                }
                                pi.SetValue(actor, value2);
                            }
                        }
                        // Items flagged IsNoteTransfer also copy "label : answer" into the actor's
                        // Notes, whichever property they set.
                        if(!noteTransfered && itemLink.IsNoteTransfer)
                        {
                            actor.Notes.Add(string.Format("{0} : {1}", item.Label.Value, BTForm.FormatAnswer(matterFormItemLink)));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                try
                {
                    bool noteTransfered = false;
                    // Undotted fields apply at form level, with the same parsing as the actor
                    // branch: Classifications feed ClassificationItemIds, Notes feed Notes, and
                    // any other name sets a Legal property.
                    if (field.StartsWith("Classifications", StringComparison.InvariantCultureIgnoreCase))
                    {
                        int ivi;
                        if(answer.MultiAnswer != null && answer.MultiAnswer.Any())
                        {
                            foreach (string c in answer.MultiAnswer)
                            {
                                if (!string.IsNullOrEmpty(c) && int.TryParse(c, out ivi))
                                {
                                    ClassificationItemIds.Add(ivi);
                                }
                            }
                        }
                        else if(!string.IsNullOrEmpty(sAnswer) && int.TryParse(sAnswer, out ivi))
                        {
                            ClassificationItemIds.Add(ivi);
                        }
                    }
                    else if (field.StartsWith("Notes", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Notes.Add(string.Format("{0} : {1}", item.Label.Value, BTForm.FormatAnswer(matterFormItemLink)));
                        noteTransfered = true;
                    }
                    else
                    {
                        // An unknown name sets nothing, but the note transfer below still runs.
                        PropertyInfo pi = Legal.GetType().GetProperty(field);
                        if (pi != null)
                        {
                            object value = BTForm.GetAnswerObject(matterFormItemLink);
                            if (value != null && pi.PropertyType == typeof(string) && value.GetType() != typeof(string))
                            {
                                value = value.ToString();
                            }
                            pi.SetValue(Legal, value);
                        }
                    }
                    if(!noteTransfered && itemLink.IsNoteTransfer)
                    {
                        Notes.Add(string.Format("{0} : {1}", item.Label.Value, BTForm.FormatAnswer(matterFormItemLink)));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Takes the text between the first '[' and the first ']' of an "Identifications" name,
        /// case ignored, so "Identifications[Passport]" yields "Passport" and returns true. A name
        /// without brackets, or with ']' before '[', returns false with idNum "". Empty brackets
        /// return true with "".
        /// </summary>
        private bool GetIdNumber(string field, out string idNum)
        {
            bool ret = false;
            idNum = "";
            if (field.StartsWith("Identifications", StringComparison.OrdinalIgnoreCase))
            {
                int iS = field.IndexOf('[');
                int iE = field.IndexOf(']');
                if (iS > 0 && iE > iS)
                {
                    try
                    {
                        idNum = field.Substring(iS + 1, iE - iS - 1);
                        ret = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Applies the same bracket rule to "Classifications[...]" names. A false result lets
        /// SetFieldValue fall through to the bracketless "Classifications" branch, which appends
        /// ids instead of storing a keyed value.
        /// </summary>
        private bool GetClassicationValue(string field, out string value)
        {
            bool ret = false;
            value = "";
            if (field.StartsWith("Classifications", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    int iS = field.IndexOf('[');
                    int iE = field.IndexOf(']');
                    if (iS > 0 && iE > iS)
                    {
                        value = field.Substring(iS + 1, iE - iS - 1);
                        ret = true;
                    }
                }
                catch (Exception)
                {
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// One person or organisation collected from the form, identified by Link within its parent
    /// list and optionally holding child actors.
    /// </summary>
    public class FormActorData
    {
        public string UniqueId { get; set; }
        public string Link { get; set; }
        /// <summary>
        /// An actor counts as a company exactly when CompanyName is set. EmptyName is therefore
        /// true only when there is no company name and either the first or the last name is
        /// missing.
        /// </summary>
        public bool EmptyName
        {
            get
            {
                if (IsMoralActor)
                {
                    return string.IsNullOrEmpty(CompanyName);
                }
                else
                {
                    return string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName);
                }
            }
        }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        /// <summary>
        /// Derived from CompanyName; no separate flag is stored.
        /// </summary>
        public bool IsMoralActor
        {
            get
            {
                return !string.IsNullOrEmpty(CompanyName);
            }
        }
        public Gender Gender { get; set; }
        public int Title { get; set; }
        /// <summary>
        /// SetFieldValue writes only "en" or "fr" here.
        /// </summary>
        public string Language { get; set; }

        public DateTime? BirthDate { get; set; }
        public DateTime? DeceasedDate { get; set; }
        public string ConfidentialAddress { get; set; }
        public string FullAddress { get; set; }
        public string StreetAddress { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public DateTime? AddressStart { get; set; }
        public DateTime? AddressEnd { get; set; }
        public string AddressType { get; set; }
        public string PhoneNumber { get; set; }
        public string PhoneExtension { get; set; }
        public string PhoneType { get; set; }
        public string Email { get; set; }
        public string PhoneEmailComment { get; set; }
        /// <summary>
        /// Keyed by the text inside the brackets of an "Identifications[...]" field.
        /// </summary>
        public Dictionary<string, string> Identifications { get; set; }
        /// <summary>
        /// Keyed by the text inside the brackets of a "Classifications[...]" field.
        /// </summary>
        public Dictionary<string, string> Classifications { get; set; }
        public List<int> ClassificationItemIds { get; set; }
        public List<string> Notes { get; set; }
        public string ReferenceNumber { get; set; }
        /// <summary>
        /// Stays null until SetFieldValue attaches a first child; GetFieldValue handles a null
        /// list.
        /// </summary>
        public List<FormActorData> Children { get; set; }

        public Actor Actor { get; set; }

        /// <summary>
        /// The dictionaries and lists are created here so SetFieldValue can index and append
        /// without null checks; Children is left null.
        /// </summary>
        public FormActorData()
        {
            Identifications = new Dictionary<string, string>();
            Classifications = new Dictionary<string, string>();
            Notes = new List<string>();
            ClassificationItemIds = new List<int>();
        }
    }

    /// <summary>
    /// Target of undotted field paths. Properties are matched by name through reflection, so
    /// renaming one changes which field path reaches it.
    /// </summary>
    public class FormLegalData
    {
        public string CourtNumber { get; set; }
        public string ServiceId { get; set; }
        public string ServiceType { get; set; }
        public DateTime? Start { get; set; }
    }

    public class FormDocumentData
    {
        public long Id { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public DateTime? FileDate { get; set; }
    }

    /// <summary>
    /// SetFieldValue sets Link from the path's first segment, and Children collects actors attached
    /// by later paths with that prefix.
    /// </summary>
    public class FormIntervenorData
    {
        public int ActorId { get; set; }
        public string ActorStringId { get; set; }
        public string ActorName { get; set; }
        public int RoleId { get; set; }
        public ActorChoiceType ActorChoiceType { get; set; }
        public string Link { get; set; }
        public List<FormActorData> Children { get; set; }
    }

    public class FormActivityData
    {
        public string Description { get; set; }
        public string DefinitionCode { get; set; }
        public int? Duration { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public bool AllowTime { get; set; }
    }

    /// <summary>
    /// Holds one typed answer for a "JSON." path. DataType decides which answer property is
    /// meaningful, and GetAnswer reads back that same one.
    /// </summary>
    public class FormMetaDataData
    {
        public string ClassName { get; set; }
        public string PropertyName { get; set; }
        public string Answer { get; set; }
        public int IntAnswer { get; set; }
        public DateTime? DateAnswer { get; set; }
        public decimal DecimalAnswer { get; set; }
        public bool? BoolAnswer { get; set; }
        public FormItemTypes DataType { get; set; }

        /// <summary>
        /// DataType is set before the null-answer return, so a missing answer still records its
        /// type, and GetAnswer then returns that type's default: null for dates, booleans and text,
        /// 0 for numbers.
        /// </summary>
        public void SetAnswer(MatterFormItemLink matterFormItemLink, bool forCustumMetaData = false)
        {
            FormItem item = matterFormItemLink.FormItemLink.FormItem;
            DataType = item.ItemType;
            OBVATO.Core.MetaData.MatterFormBaseMetaData.MatterFormAnswer answer = matterFormItemLink.Answer;
            if (answer == null)
            {
                return;
            }
            if(DataType == FormItemTypes.Date || DataType == FormItemTypes.DateTime 
                || DataType == FormItemTypes.Interval || DataType == FormItemTypes.Planning)
            {
                DateAnswer = answer.DateAnswer;
            }
            else if(DataType == FormItemTypes.Decimal)
            {
                decimal d;
                // Parsed with the invariant culture and NumberStyles.Any, so "1,234.50" gives
                // 1234.50; an empty or unparsable answer leaves DecimalAnswer at 0.
                if(!string.IsNullOrEmpty(answer.Answer) && decimal.TryParse(answer.Answer, NumberStyles.Any, 
                    System.Globalization.CultureInfo.InvariantCulture, out d))
                {
                    DecimalAnswer = d;
                }
            }
            else if(DataType == FormItemTypes.Integer)
            {
                int d;
                // An empty or non-numeric answer leaves IntAnswer at 0.
                if (!string.IsNullOrEmpty(answer.Answer) && int.TryParse(answer.Answer, out d))
                {
                    IntAnswer = d;
                }
            }
            else if (DataType == FormItemTypes.Boolean)
            {
                bool d;
                // bool.TryParse accepts "true" or "false" in any case; any other text, such as
                // "1", leaves BoolAnswer null.
                if (!string.IsNullOrEmpty(answer.Answer) && bool.TryParse(answer.Answer, out d))
                {
                    BoolAnswer = d;
                }
            }
            else if (DataType == FormItemTypes.MultiChoice)
            {
                // The formatted text is always stored. For custom metadata with a single-select
                // classification list, the raw answer is also kept as an integer in IntAnswer.
                Answer = BTForm.FormatMultiChoiceAnswer(answer, item.MetaData, item.Context);
                if (forCustumMetaData && item.MetaData?.MultipleChoicesType == MultiChoiceType.Classification
                    && !item.MetaData.AllowMultiSelection && !string.IsNullOrEmpty(answer.Answer))
                {
                    IntAnswer = answer.Answer.ToInteger();
                }
            }
            else
            {
                // Every other item type stores its formatted text.
                Answer = BTForm.FormatAnswer(matterFormItemLink);
            }
        }

        /// <summary>
        /// Mirrors the branches of SetAnswer. A MultiChoice item returns the text Answer, not
        /// IntAnswer, because it falls through to the final branch.
        /// </summary>
        public object GetAnswer()
        {
            if (DataType == FormItemTypes.Date || DataType == FormItemTypes.DateTime 
                || DataType == FormItemTypes.Interval || DataType == FormItemTypes.Planning)
            {
                return DateAnswer;
            }
            else if (DataType == FormItemTypes.Decimal)
            {
                return DecimalAnswer;
            }
            else if (DataType == FormItemTypes.Integer)
            {
                return IntAnswer;
            }
            else if (DataType == FormItemTypes.Boolean)
            {
                return BoolAnswer;
            }
            else
            {
                return Answer;
            }
        }
    }
}
