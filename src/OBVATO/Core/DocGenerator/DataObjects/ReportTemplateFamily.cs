/*
 * Models a report template family, a group whose name and description are stored as localizable
 * strings referenced by integer ids in its attributes. Each string is fetched from
 * LocalizableStringManager on first read and cached, and its change events are re-raised as a
 * change of this object's Name or Description. DoSave writes Name, then Description, then the
 * family's own record, and stops at the first status that is not Ok. Storage goes through
 * DAReportTemplateFamily, which is built on the context's storage.
 */
using OBVATO.Core.DataAccess;
using System.ComponentModel;
using OBVATO.Core.DocGenerator.DataAccess;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Exceptions;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Core.DocGenerator;

namespace OBVATO.Core.DocGenerator.DataObjects;

public class ReportTemplateFamily : BusinessObject
{
    #region Constructor

    public ReportTemplateFamily(Context context = null)
        : this(0, context)
    { }

    public ReportTemplateFamily(int internalId, Context context = null)
        : base(internalId, context)
    { }

    public ReportTemplateFamily(JCAttributeCollection attributes, Context context = null)
        : base(attributes, context)
    { }

    #endregion

    #region Private Members

    /// <summary>
    /// Created on the first read of Log and then reused.
    /// </summary>
    private Logger m_logger;

    /// <summary>
    /// Cached string objects for Name and Description. They stay null until first read or
    /// assignment, and the getters leave them null when the matching attribute is null.
    /// </summary>
    private LocalizableString m_Name;
    private LocalizableString m_Description;

    #endregion

    #region Properties

    private Logger Log
    {
        get
        {
            if (m_logger == null)
                m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ReportTemplateFamily");

            return m_logger;
        }
    }

    #endregion

    #region Base

    /// <summary>
    /// Returns a new data access object on every call, bound to the current context's storage.
    /// </summary>
    internal override DataAccessBase GetDAInstance()
    {
        return new DAReportTemplateFamily(Context.Storage);
    }

    internal override void FinishLoad()
    {
        base.FinishLoad();
    }

    #endregion

    #region Initialization

    protected override void Initialize()
    {
        base.Initialize();
    }
    #endregion

    #region Save

    /// <summary>
    /// Example: if the Name save returns a non-Ok status, Description and the base record are
    /// skipped and that status is returned. If both strings are null, only base.DoSave runs. The
    /// keys passed to Save must match the keys the getters use to load the strings.
    /// </summary>
    public override Status DoSave()
    {
        Status status = Status.Ok;
        if (Name != null)
        {
            status = Name.Save(Context, "report_template_family_name");
        }

        if (status == Status.Ok && Description != null)
        {
            status = Description.Save(Context, "report_template_family_description");
        }

        if (status == Status.Ok)
        {
            status = base.DoSave();
        }
        return status;
    }

    #endregion

    #region Validation

    protected override void InitializeValidationManager()
    {
        base.InitializeValidationManager();

        // Ties the "Name" property to ValidateName. In this class that method leaves the result
        // untouched, so it never reports an error.
        ValidationManager.Register("Name", new ValidationRuleMethod(ValidateName));
    }
    #endregion

    #region Getters and Setters

    /// <summary>
    /// A description like Name indicating the Report, like:
    /// Overdue Invoices in PDF
    /// </summary>
    public LocalizableString Name
    {
        get
        {
            // Loads only when nothing is cached and the attribute holds an id. The attribute is
            // unboxed with a direct (int) cast, so it must hold an int.
            if (m_Name == null
                && Attributes[ReportTemplateFamilyAttributes.Name] != null)
            {
                m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(
                    "report_template_family_name",
                    (int)Attributes[ReportTemplateFamilyAttributes.Name],
                    Context);
                // The handler is attached only on the load that fills the cache. Later reads
                // return the cached instance without hooking it again.
                if (m_Name != null)
                    AddHandler((INotifyPropertyChanged)m_Name,
                        m_Name_PropertyChanged);
            }
            return m_Name;
        }
        set
        {
            // Unhooks the old instance before it is replaced, so a discarded string can no longer
            // raise Name changes on this object.
            if (m_Name != null)
                RemoveHandler((INotifyPropertyChanged)m_Name,
                    m_Name_PropertyChanged);

            // Updates both the attribute and the cached field through ref. The new value is hooked
            // only after this call.
            SetAttribute(ReportTemplateFamilyAttributes.Name, value, ref m_Name);

            if (m_Name != null)
                AddHandler((INotifyPropertyChanged)m_Name, m_Name_PropertyChanged);
        }
    }

    /// <summary>
    /// Relays any property change inside the localizable string as a change of Name.
    /// </summary>
    private void m_Name_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        NotifyPropertyChanged("Name");
    }

    /// <summary>
    /// A desription for this Report
    /// </summary>
    public LocalizableString Description
    {
        get
        {
            // Same lazy load as Name, using the description key and attribute.
            if (m_Description == null
                && Attributes[ReportTemplateFamilyAttributes.Description] != null)
            {
                m_Description = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(
                    "report_template_family_description",
                    (int)Attributes[ReportTemplateFamilyAttributes.Description],
                    Context);
                if (m_Description != null)
                    AddHandler((INotifyPropertyChanged)m_Description,
                        m_Description_PropertyChanged);
            }
            return m_Description;
        }
        set
        {
            // Detaches the previous description before replacing it, for the same reason as in the
            // Name setter.
            if (m_Description != null)
                RemoveHandler((INotifyPropertyChanged)m_Description,
                    m_Description_PropertyChanged);

            SetAttribute(ReportTemplateFamilyAttributes.Description, value, ref m_Description);

            if (m_Description != null)
                AddHandler((INotifyPropertyChanged)m_Description, m_Description_PropertyChanged);
        }
    }

    private void m_Description_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        NotifyPropertyChanged("Description");
    }

    public int SystemId
    {
        // Read through CastTo<int>, not a direct cast.
        get { return (Attributes[ReportTemplateFamilyAttributes.SystemId]).CastTo<int>(); }
        set { SetAttribute(ReportTemplateFamilyAttributes.SystemId, value); }
    }



    private void ItemParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        NotifyPropertyChanged("ItemParams");
    }

    #endregion

    public void ValidateName(ValidationResult result)
    {
    }
}
