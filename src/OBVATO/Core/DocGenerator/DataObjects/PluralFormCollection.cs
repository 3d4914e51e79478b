using System;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    /// <summary>
    /// The plural forms (accord dictionary) of the document generator.
    /// </summary>
    public class PluralFormCollection : BusinessObjectCollection<PluralForm>
    {
        public PluralFormCollection(Context context = null) : base(context)
        {
        }

        public PluralFormCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<PluralForm> InstanceCreator
        {
            get { return Singleton<PluralFormCreator>.Instance; }
        }

        protected override void InitializeInstance(PluralForm instance)
        {
        }

        /// <summary>
        /// The forms by the words that find them, in any letter case (a text keeps its capitals
        /// through the agreement): the masculine singular, then each extra key (one a line); the
        /// first form that holds a word keeps it.
        /// </summary>
        public Dictionary<string, PluralForm> AsDictionary()
        {
            var dictionary = new Dictionary<string, PluralForm>(StringComparer.OrdinalIgnoreCase);
            foreach (PluralForm form in this)
            {
                if (!string.IsNullOrEmpty(form.MasculineSingular) && !dictionary.ContainsKey(form.MasculineSingular))
                    dictionary.Add(form.MasculineSingular, form);
            }
            foreach (PluralForm form in this)
            {
                if (string.IsNullOrEmpty(form.ExtraKey))
                    continue;
                foreach (string key in form.ExtraKey.Split("\n\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!dictionary.ContainsKey(key))
                        dictionary.Add(key, form);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Every stored form, by the words that find them (empty when they cannot be read).
        /// </summary>
        public static Dictionary<string, PluralForm> LoadAsDictionary(Context context)
        {
            var collection = new PluralFormCollection(context);
            return collection.Load() == Status.Success ? collection.AsDictionary() : new Dictionary<string, PluralForm>();
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAPluralForm(Context.Storage);
        }
    }
}
