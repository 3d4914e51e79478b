/*
 * Keeps a user's shorthand code with its meaning in French and English, its actor and its
 * classification links. The meaning is a localizable string stored apart and referred to by
 * DefinitionId. It is read on first use, changed one language at a time through SetDefinition, and
 * written by DoSave before the code's own row. The actor is read lazily from ActorId. A code is
 * valid only when it is not empty.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A shorthand code of an actor (a user) and what it stands for, in French and English (a
    /// localizable string of the "stenography_definition" list).
    /// </summary>
    public class Stenography : BusinessObject
    {
        private LocalizableString m_Definition;
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;

        public Stenography(Context context = null) : base(context)
        {
        }

        public Stenography(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Stenography(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, StenographyAttributes.ActorId, false, Context);
            // The classification links are matched on their ObjectId attribute, so they are the
            // ones whose object is this code.
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register(nameof(Code), ValidateCode);
        }

        /// <summary>
        /// The abbreviation has a code.
        /// </summary>
        public void ValidateCode(ValidationResult result)
        {
            ValidationManager.ValidateStringNotEmpty(Code, CoreStrings.ErrStenographyCodeEmpty, result);
        }

        /// <summary>
        /// A new abbreviation with the same code, actor and definition (its own copy of the
        /// definition texts).
        /// </summary>
        public Stenography Clone()
        {
            Stenography copy = new Stenography(Context);
            // When the copy starts without a definition, setting French creates a new localizable
            // string that holds French alone. Setting English then adds English to that same
            // string and marks the copy dirty.
            copy.CopyFrom(this, true, StenographyAttributes.DefinitionId);
            // A code with no definition gives a copy with none, rather than one holding two empty
            // texts.
            if (Definition != null)
            {
                copy.DefinitionFrench = DefinitionFrench;
                copy.DefinitionEnglish = DefinitionEnglish;
            }
            return copy;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAStenography(Context.Storage);
        }

        public override string ToString()
        {
            return Code ?? string.Empty;
        }

        /// <summary>
        /// The texts of the definition changed since its load are written with the code.
        /// </summary>
        public override Status DoSave()
        {
            // A deleted code skips its texts, and texts not changed since load are not written
            // again.
            if (!IsDeleted && m_Definition != null && m_Definition.IsDirty)
            {
                Status status = m_Definition.Save(Context, ListTypeNames.StenographyDefinition);
                // A failed text save is returned before base.DoSave, so the code's row is not
                // written either.
                if (status != Status.Success)
                    return status;
            }
            return base.DoSave();
        }

        public string Code
        {
            get { return Attributes[StenographyAttributes.Code] as string; }
            set { SetAttribute(StenographyAttributes.Code, value); }
        }

        /// <summary>
        /// What the code stands for.
        /// </summary>
        public LocalizableString Definition
        {
            get
            {
                // The string is read once and kept; while there is no DefinitionId it stays null
                // and is looked up again on each access.
                if (m_Definition == null && Attributes[StenographyAttributes.DefinitionId] != null)
                    m_Definition = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.StenographyDefinition, Convert.ToInt32(Attributes[StenographyAttributes.DefinitionId]), Context);
                return m_Definition;
            }
            set { SetAttribute(StenographyAttributes.DefinitionId, value, ref m_Definition); }
        }

        public string DefinitionFrench
        {
            // A code without a definition reads null for both languages.
            get { return Definition?["fr"]; }
            set { SetDefinition("fr", value, nameof(DefinitionFrench)); }
        }

        public string DefinitionEnglish
        {
            get { return Definition?["en"]; }
            set { SetDefinition("en", value, nameof(DefinitionEnglish)); }
        }

        /// <summary>
        /// Changes the text of one language; a code without a definition gets a new one.
        /// </summary>
        private void SetDefinition(string language, string value, string propertyName)
        {
            if (Definition == null)
            {
                // The new string holds only the language being set; the other language is added
                // when its own setter runs.
                Definition = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(ListTypeNames.StenographyDefinition, new Dictionary<string, string> { { language, value } }, Context);
            }
            else if (Definition[language] != value)
            {
                // Writing into the string does not go through the attributes, so the code is
                // marked dirty by hand; an equal value changes nothing.
                Definition[language] = value;
                IsDirty = true;
            }
            // Listeners are told even when the value was equal.
            NotifyPropertyChanged(propertyName);
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[StenographyAttributes.ActorId]); }
            set
            {
                if (SetAttribute(StenographyAttributes.ActorId, value))
                {
                    m_Actor.Reset();
                    NotifyPropertyChanged(nameof(Actor));
                }
            }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }
    }
}
