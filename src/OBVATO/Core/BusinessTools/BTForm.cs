using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// The answers of a matter's forms: their text for notes, reports and documents, their typed
    /// value for the fields they fill, and the choices a multiple-choice item offers.
    /// </summary>
    public static class BTForm
    {
        private static readonly char[] c_IdSeparators = { ',', ';', ' ', '[', ']', '|' };

        /// <summary>
        /// The answer of a matter form item as text, in the way its item type shows it. No answer
        /// gives an empty string.
        /// </summary>
        public static string FormatAnswer(MatterFormItemLink matterFormItemLink)
        {
            MatterFormBaseMetaData.MatterFormAnswer answer = matterFormItemLink?.Answer;
            FormItem item = matterFormItemLink?.FormItemLink?.FormItem;
            if (answer == null || item == null)
                return string.Empty;

            switch (item.ItemType)
            {
                case FormItemTypes.Date:
                    return answer.DateAnswer.HasValue ? answer.DateAnswer.Value.ToShortDateString() : string.Empty;
                case FormItemTypes.DateTime:
                case FormItemTypes.Planning:
                case FormItemTypes.Appointment:
                    return answer.DateAnswer.HasValue ? answer.DateAnswer.Value.ToString("g") : string.Empty;
                case FormItemTypes.Interval:
                    if (answer.DatesAnswers != null && answer.DatesAnswers.Any(x => x.HasValue))
                        return string.Join(" - ", answer.DatesAnswers.Where(x => x.HasValue).Select(x => x.Value.ToString("g")));
                    return answer.DateAnswer.HasValue ? answer.DateAnswer.Value.ToString("g") : string.Empty;
                case FormItemTypes.MultiChoice:
                    return FormatMultiChoiceAnswer(answer, item.MetaData, matterFormItemLink.Context);
                case FormItemTypes.Intervenor:
                    return FormatIntervenorAnswer(answer, matterFormItemLink.Context);
                case FormItemTypes.Document:
                case FormItemTypes.ServiceDocument:
                    if (answer.ServiceDocs != null && answer.ServiceDocs.Any())
                        return string.Join(", ", answer.ServiceDocs.Select(x => x.FileName));
                    return answer.Answer ?? string.Empty;
                default:
                    return answer.Answer ?? string.Empty;
            }
        }

        /// <summary>
        /// The answer as the value its type holds: a DateTime for the date types, a decimal, an int
        /// or a bool for those types, the text otherwise. A missing or unreadable answer gives null.
        /// </summary>
        public static object GetAnswerObject(MatterFormItemLink matterFormItemLink)
        {
            MatterFormBaseMetaData.MatterFormAnswer answer = matterFormItemLink?.Answer;
            FormItem item = matterFormItemLink?.FormItemLink?.FormItem;
            if (answer == null || item == null)
                return null;

            switch (item.ItemType)
            {
                case FormItemTypes.Date:
                case FormItemTypes.DateTime:
                case FormItemTypes.Interval:
                case FormItemTypes.Planning:
                case FormItemTypes.Appointment:
                    return answer.DateAnswer;
                case FormItemTypes.Decimal:
                    decimal d;
                    return decimal.TryParse(answer.Answer, NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? (object)d : null;
                case FormItemTypes.Integer:
                    int i;
                    return int.TryParse(answer.Answer, out i) ? (object)i : null;
                case FormItemTypes.Boolean:
                    bool b;
                    return bool.TryParse(answer.Answer, out b) ? (object)b : null;
                case FormItemTypes.MultiChoice:
                case FormItemTypes.Intervenor:
                case FormItemTypes.Document:
                case FormItemTypes.ServiceDocument:
                    return FormatAnswer(matterFormItemLink);
                default:
                    return answer.Answer;
            }
        }

        /// <summary>
        /// True when the answer holds nothing for an item of this type.
        /// </summary>
        public static bool AnswerIsEmpty(FormItemTypes itemType, MatterFormBaseMetaData.MatterFormAnswer answer, Context context)
        {
            if (answer == null)
                return true;

            switch (itemType)
            {
                case FormItemTypes.Date:
                case FormItemTypes.DateTime:
                case FormItemTypes.Planning:
                case FormItemTypes.Appointment:
                    return !answer.DateAnswer.HasValue;
                case FormItemTypes.Interval:
                    return !answer.DateAnswer.HasValue && (answer.DatesAnswers == null || !answer.DatesAnswers.Any(x => x.HasValue));
                case FormItemTypes.Intervenor:
                    return answer.Intervenors == null || answer.Intervenors.Count == 0;
                case FormItemTypes.MultiChoice:
                    return (answer.MultiAnswer == null || !answer.MultiAnswer.Any(x => !string.IsNullOrEmpty(x))) && string.IsNullOrEmpty(answer.Answer);
                case FormItemTypes.Document:
                case FormItemTypes.ServiceDocument:
                    return (answer.ServiceDocs == null || answer.ServiceDocs.Count == 0) && GetIntHashSetAnswer(answer.Answer, context).Count == 0;
                default:
                    return string.IsNullOrWhiteSpace(answer.Answer);
            }
        }

        /// <summary>
        /// The ids that an answer lists ("12,15" or "[12, 15]"); parts that are not integers are
        /// skipped, and no answer gives an empty set.
        /// </summary>
        public static HashSet<int> GetIntHashSetAnswer(string answer, Context context)
        {
            var ids = new HashSet<int>();
            if (string.IsNullOrEmpty(answer))
                return ids;
            foreach (string part in answer.Split(c_IdSeparators, StringSplitOptions.RemoveEmptyEntries))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                    ids.Add(id);
            }
            return ids;
        }

        /// <summary>
        /// The names of the intervenors an answer holds, separated by commas.
        /// </summary>
        public static string FormatIntervenorAnswer(MatterFormBaseMetaData.MatterFormAnswer answer, Context context)
        {
            if (answer?.Intervenors == null)
                return string.Empty;
            return string.Join(", ", answer.Intervenors.Select(x => x.ActorName).Where(x => !string.IsNullOrEmpty(x)));
        }

        /// <summary>
        /// The text of the chosen choices (the multiple answers, else the single answer), each key
        /// replaced by its label among the item's choices; a key that is no choice stays as is.
        /// </summary>
        public static string FormatMultiChoiceAnswer(MatterFormBaseMetaData.MatterFormAnswer answer, FormItemMetaData metaData, Context context)
        {
            if (answer == null)
                return string.Empty;
            IEnumerable<string> keys = answer.MultiAnswer != null && answer.MultiAnswer.Any(x => !string.IsNullOrEmpty(x))
                ? answer.MultiAnswer.Where(x => !string.IsNullOrEmpty(x))
                : new[] { answer.Answer }.Where(x => !string.IsNullOrEmpty(x));
            List<Tuple<string, string>> choices = GetAvailableChoices(metaData, context) ?? new List<Tuple<string, string>>();
            return string.Join(", ", keys.Select(key => choices.FirstOrDefault(c => c.Item1 == key)?.Item2 ?? key));
        }

        /// <summary>
        /// The choices of a multiple-choice item as (key, label): for a gender its values, for a
        /// title the entries of the titles list, for a language its codes, for text the item's own
        /// texts by rank, for a classification the items of its definition. No metadata or no
        /// choice type gives null.
        /// </summary>
        public static List<Tuple<string, string>> GetAvailableChoices(FormItemMetaData metaData, Context context)
        {
            if (metaData == null || !metaData.MultipleChoicesType.HasValue)
                return null;

            switch (metaData.MultipleChoicesType.Value)
            {
                case MultiChoiceType.Gender:
                    return new[] { Gender.Male, Gender.Female, Gender.NotGendered }
                        .Select(x => Tuple.Create(((int)x).ToString(), x.GetEnumDescription())).ToList();
                case MultiChoiceType.Title:
                    return Singleton<LocalizableStringManager>.Instance.GetStringList("physical_actor_title", context)
                        .Select(x => Tuple.Create(x.Id.ToString(), x.Value)).ToList();
                case MultiChoiceType.Language:
                    return LocalizableString.SupportedLanguages
                        .Select(x => Tuple.Create(x, CultureInfo.GetCultureInfo(x).NativeName)).ToList();
                case MultiChoiceType.Text:
                    var texts = metaData.MultipleChoicesText ?? new List<Dictionary<string, string>>();
                    return texts.Select((x, index) =>
                    {
                        var text = new LocalizableString();
                        text.SetValuesFrom(x);
                        return Tuple.Create(index.ToString(), text.Value);
                    }).ToList();
                case MultiChoiceType.Classification:
                    var definition = new ClassificationDef(metaData.ClassificationDefId, context) { LoadAllItems = true };
                    if (metaData.ClassificationDefId == 0 || definition.Load() != Status.Success)
                        return new List<Tuple<string, string>>();
                    return BTClassification.GetOrderedClassifItems(definition.Items.Cast<ClassificationItem>())
                        .Select(x => Tuple.Create(x.Id.ToString(), x.Value?.Value ?? x.StringValue)).ToList();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The ids of the forms of a group that answer this combination of classification items:
        /// the forms that hold a dependency on the same items (in whatever order), by id.
        /// </summary>
        public static IEnumerable<int> GetFormIds(Context context, int? formGroupId, int[] classificationItemIds)
        {
            return GetDependentObjectIds(context, ClassIds.Get(typeof(Form)), formGroupId, classificationItemIds);
        }

        /// <summary>
        /// The forms of a group that answer this combination of classification items, by id.
        /// </summary>
        public static IEnumerable<Form> GetForms(Context context, int? formGroupId, int[] classificationItemIds)
        {
            int[] ids = GetFormIds(context, formGroupId, classificationItemIds).ToArray();
            FormCollection forms = new FormCollection(context);
            if (ids.Length == 0 || forms.Load(new Criterion(BusinessEntity.Form, StandardAttributes.Id, ids, Criterion.Operators.In)) != Status.Success)
                return new Form[0];
            return forms.OrderBy(x => x.Id).ToArray();
        }

        /// <summary>
        /// The ids of the employees whose classifications hold every item of the combination (the
        /// people who take the matters the forms of the group create).
        /// </summary>
        public static IEnumerable<int> GetEmployeeIds(Context context, int? formGroupId, int[] classificationItemIds)
        {
            if (classificationItemIds == null || classificationItemIds.Length == 0)
                return new int[0];
            ClassificationItemLinkCollection links = new ClassificationItemLinkCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(Employee))));
            criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, classificationItemIds, Criterion.Operators.In));
            if (links.Load(criteria) != Status.Success)
                return new int[0];
            int[] wanted = classificationItemIds.Distinct().ToArray();
            return links.GroupBy(x => x.ObjectId)
                .Where(g => wanted.All(id => g.Any(x => x.ClassificationItemId == id)))
                .Select(g => g.Key).OrderBy(x => x).ToArray();
        }

        private static IEnumerable<int> GetDependentObjectIds(Context context, int objectClassId, int? formGroupId, int[] classificationItemIds)
        {
            FormDependencyCollection dependencies = new FormDependencyCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(BusinessEntity.FormDependency, FormDependencyAttributes.ObjectClassId, objectClassId));
            criteria.Add(new Criterion(BusinessEntity.FormDependency, FormDependencyAttributes.FormGroupId, formGroupId));
            if (dependencies.Load(criteria) != Status.Success)
                return new int[0];
            int[] wanted = (classificationItemIds ?? new int[0]).Distinct().ToArray();
            return dependencies.Where(x => x.ClassificationItemIds != null
                    && x.ClassificationItemIds.Distinct().Count() == wanted.Length && !x.ClassificationItemIds.Except(wanted).Any())
                .Select(x => x.ObjectId).Distinct().OrderBy(x => x).ToArray();
        }

        /// <summary>
        /// The answers of every form of the matter (children included) whose item is of this type.
        /// </summary>
        public static List<MatterFormItemLink> GetMatterFormItemLinksFromType(FormItemTypes itemType, Matter matter)
        {
            return matter.MatterForms.SelectMany(x => x.GetAllItems())
                .Where(x => x.FormItemLink?.FormItem != null && x.FormItemLink.FormItem.ItemType == itemType).ToList();
        }

        /// <summary>
        /// Adds to the matter the intervenors that the answers of its form describe (none when the
        /// matter has no form). The caller saves the matter.
        /// </summary>
        public static void CreateIntervenors(FormFieldData data, Matter matter)
        {
            if (data == null || matter == null)
                return;
            foreach (Intervenor intervenor in BTFormData.GetIntervenor(data, matter))
                matter.Intervenors.Add(intervenor);
        }

        /// <summary>
        /// The person who books an appointment: a new actor whose identification email, first and
        /// last names match an existing person becomes that person (with the phones it lacks);
        /// otherwise the actor given is kept as it is, to be saved by the caller.
        /// </summary>
        public static PhysicalActor CreateOrUpdateAppointmentActor(PhysicalActor actor, Context context)
        {
            if (actor == null || !actor.IsNew)
                return actor;
            string address = actor.Emails.Select(x => x.Address).FirstOrDefault(x => !string.IsNullOrEmpty(x));
            if (address == null)
                return actor;

            EmailCollection emails = new EmailCollection(context);
            if (emails.Load(new Criterion(BusinessEntity.Email, EmailAttributes.Address, address)) != Status.Success)
                return actor;
            PhysicalActor existing = emails.Select(x => x.Actor).OfType<PhysicalActor>().FirstOrDefault(x =>
                string.Equals(x.FirstName, actor.FirstName, StringComparison.CurrentCultureIgnoreCase)
                && string.Equals(x.LastName, actor.LastName, StringComparison.CurrentCultureIgnoreCase));
            if (existing == null)
                return actor;

            foreach (Phone phone in actor.Phones.Where(x => x.Number != null && !existing.Phones.Any(y => y.Number != null && y.Number.RawInput == x.Number.RawInput)).ToList())
                existing.Phones.Add(new Phone(existing, context) { Number = phone.Number, Type = phone.Type });
            return existing;
        }

        /// <summary>
        /// Frees the appointment slots whose reservation ran out: the chronos kept on an activity
        /// that were started more than timeLimit minutes ago are deleted.
        /// </summary>
        public static Status RemoveExpiredAppointmentChronos(int timeLimit, Context context)
        {
            ActivityChronoCollection chronos = new ActivityChronoCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(EventEntity.ActivityChrono, ActivityChronoAttributes.ActivityId, null, Criterion.Operators.IsNotNull));
            criteria.Add(new Criterion(EventEntity.ActivityChrono, ActivityChronoAttributes.LastActivation, DateTime.Now.AddMinutes(-timeLimit), Criterion.Operators.LessThan));
            Status status = chronos.Load(criteria);
            if (status != Status.Success || chronos.Count == 0)
                return status;
            foreach (ActivityChrono chrono in chronos.ToList())
                chronos.Remove(chrono);
            return chronos.Save();
        }

        /// <summary>
        /// Tells the address that each form of the matter names (its web hooks address) that the
        /// event happened to the matter, through the program's web hook manager (none registered:
        /// nothing is sent).
        /// </summary>
        public static void CallWebHook(Matter matter, string eventName)
        {
            IWebHookManager manager = Singleton<Utils.WebHookManagerFactory>.Instance.Get();
            if (manager == null || matter == null)
                return;
            foreach (string url in matter.MatterForms.Select(x => x.WebHooksUrl).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct())
            {
                WebHookData data = new WebHookData
                {
                    EventName = eventName,
                    EventTimestampUTC = DateTime.UtcNow,
                    EntityKey = matter.Context.GetEntityKey(),
                    Data = new MatterWebHookData { MatterId = matter.Id }
                };
                manager.SendWebHook(url, data, null, data.EntityKey);
            }
        }
    }
}
