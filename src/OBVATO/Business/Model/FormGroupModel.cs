/*
 * Wraps a FormGroup data object for editing. Simple properties write straight through to it and
 * raise a change notification only when the value actually differs. Related models (dependencies,
 * role links, classification definitions, matter-type metadata) are built on first read and cached
 * in fields. Save pushes the cached dependency model before the base save, so dependency changes
 * are handled first. DetachData drops the cached classification list so it is rebuilt on the next
 * read.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Intervenant;
using OBVATO.Core.CustomObject;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.MetaData.Matter;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Business Object Model for FormGroup.
    /// </summary>
    public class FormGroupModel : BusinessObjectModel
    {
        /// <summary>
        /// Built and loaded on the first read of FormDependencies; Save goes through that property,
        /// so saving loads the dependencies even if nothing read them before.
        /// </summary>
        private FormDependencyMatterTypeModel m_FormDependencies;
        private RoleObjectLinkCollectionModel m_RoleObjectLinks;
        /// <summary>
        /// Cached list of classification definitions for forms; cleared by DetachData.
        /// </summary>
        private List<ClassificationDefModel> m_AvailableDefs;
        /// <summary>
        /// Holds FormGroup.MatterTypeForm once read. A later replacement of that object on
        /// FormGroup is not seen here, and DefLinks reads and writes through this cached instance.
        /// </summary>
        private MatterTypeForm m_MetaData;
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FormGroupModel" /> class.
        /// </summary>
        /// <param name="formGroup">The form group.</param>
        public FormGroupModel(FormGroup formGroup) : base(formGroup)
        {
        }

        #endregion

        #region Data Properties


        public LocalizableString Name
        {
            get
            {
                // Reading has a side effect: a missing name is replaced by a new empty localizable
                // string under the key form_group_name and stored on the FormGroup, without a
                // change notification, so callers never get null.
                if (FormGroup.Name == null) FormGroup.Name = OBVATO.Utilities.Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("form_group_name", string.Empty, null, Context);
                return FormGroup.Name;
            }
            set
            {
                if (FormGroup.Name != value)
                {
                    FormGroup.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public List<ClassificationDefModel> AvailableDefs
        {
            get
            {
                if (m_AvailableDefs == null)
                {
                    // Definitions are fetched for the Form type, not for FormGroup, and each one
                    // is wrapped in its own model.
                    ClassificationDefCollection classifsDef = ClassificationDefCollection.Get(typeof(Form), Context);
                    m_AvailableDefs = classifsDef.Select(x => new ClassificationDefModel(x)).ToList();
                }
                return m_AvailableDefs;
            }
        }

        public IEnumerable<MatterTypeFormDefLink> DefLinks
        {
            get
            {
                return MatterTypeForm.DefLinks;
            }
            set
            {
                // This is a reference comparison: assigning the same sequence instance does
                // nothing and raises no notification.
                if (MatterTypeForm.DefLinks != value)
                {
                    MatterTypeForm.DefLinks = value;
                    NotifyPropertyChanged("DefLinks");
                }
            }
        }

        internal MatterTypeForm MatterTypeForm
        {
            get
            {
                if (m_MetaData == null)
                {
                    m_MetaData = FormGroup.MatterTypeForm;
                }
                return m_MetaData;
            }
        }

        /// <summary>
        /// Gets the form dependencies of a Subject
        /// </summary>
        public FormDependencyMatterTypeModel FormDependencies
        {
            get
            {
                if (m_FormDependencies == null)
                {
                    // The model receives the whole FormGroup and must load its collection before
                    // use; the loaded instance is then reused for every read and for Save.
                    m_FormDependencies = new FormDependencyMatterTypeModel(FormGroup);
                    m_FormDependencies.LoadFormDependencyCollection();
                }
                return m_FormDependencies;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is public.
        /// </summary>
        public Boolean IsPublic
        {
            get
            {
                return FormGroup.IsPublic;
            }
            set
            {
                if (IsPublic != value)
                {
                    FormGroup.IsPublic = value;
                    NotifyPropertyChanged("IsPublic");
                }
            }
        }

        /// <summary>
        /// Gets the personne intervenant object links.
        /// </summary>
        /// <value>The personne intervenant object links.</value>
        public RoleObjectLinkCollectionModel RoleObjectLinks
        {
            get
            {
                if (m_RoleObjectLinks == null)
                {
                    // Wraps the FormGroup's own link collection, so changes made through this
                    // model act on that collection.
                    m_RoleObjectLinks = new RoleObjectLinkCollectionModel(FormGroup.RoleObjectLinks);
                }
                return m_RoleObjectLinks;
            }
        }

        /// <summary>
        /// Gets or sets the attribution failed email.
        /// </summary>
        /// <value>The attribution failed email.</value>
        public String AttributionFailedEmail
        {
            get
            {
                return FormGroup.AttributionFailedEmail;
            }
            set
            {
                if (FormGroup.AttributionFailedEmail != value)
                {
                    FormGroup.AttributionFailedEmail = value;
                    NotifyPropertyChanged("AttributionFailedEmail");
                }
            }
        }
        #endregion
        #region Internal Properties

        /// <summary>
        /// Gets the business object.
        /// </summary>
        protected FormGroup FormGroup { get { return Data as FormGroup; } }

        #endregion

        #region Public Methods
        /// <summary>
        /// Saves this instance.
        /// </summary>
        public override Status Save()
        {
            Status status = Status.Valid;
            // Dependencies are saved first; any status other than Valid is returned as is, and the
            // form group itself is not saved.
            status = FormDependencies.Save();
            if (status != Status.Valid) return status;

            return base.Save();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Détache les données du business object.
        /// </summary>
        protected override void DetachData()
        {
            // Only the classification list is reset; the other cached models stay in place.
            base.DetachData();
            m_AvailableDefs = null;
        }
        #endregion
    }
}
