/*
 * Models a named link to a ReportTemplate, with its own parameter object of type
 * ReportTemplateParams. Name and Description are loaded lazily as localizable strings whose
 * changes are re-raised on this object. The target template is resolved through a lazy holder
 * keyed on the ReportId attribute. Saving a new link also stores a ReportTemplateAccess row that
 * marks it visible to the current login. Deleting a link removes that login's access row. Change
 * events from the parameter object are raised again as "ItemParams".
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

public class ReportTemplateLink : BusinessObject
{
    #region Constructor

    public ReportTemplateLink(Context context = null)
        : this(0, context)
    { }

    public ReportTemplateLink(int internalId, Context context = null)
        : base(internalId, context)
    { }

    public ReportTemplateLink(JCAttributeCollection attributes, Context context = null)
        : base(attributes, context)
    { }

    #endregion

    #region Private Members

    private Logger m_logger;

    private LocalizableString m_Name;
    private LocalizableString m_Description;
    /// <summary>
    /// Resolves ReportId to a ReportTemplate through ReportTemplateCreator. It is reset whenever
    /// ReportId changes, so the next read reflects the new id.
    /// </summary>
    private LazyBusinessObject<ReportTemplate> m_Report;

    #endregion

    #region Properties

    private Logger Log
    {
        get
        {
            if (m_logger == null)
                m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.ReportTemplateLink");

            return m_logger;
        }
    }

    #endregion

    #region Base

    internal override DataAccessBase GetDAInstance()
    {
        return new DAReportTemplateLink(Context.Storage);
    }

    internal override void FinishLoad()
    {
        base.FinishLoad();

        // Hooks the parameter object that was loaded so its changes are reported. The
        // ReportLinkParams setter takes care of hooking any later replacement.
        if (ReportLinkParams != null)
        {
            AddHandler(ReportLinkParams, ItemParams_PropertyChanged);
        }
    }

    #endregion

    #region Initialization

    protected override void Initialize()
    {
        base.Initialize();

        // ReportId's setter and Report both dereference m_Report, so this must run before either
        // is used.
        m_Report = new LazyBusinessObject<ReportTemplate>(
            Singleton<ReportTemplateCreator>.Instance,
            this, ReportTemplateLinkAttributes.ReportId, false, Context);
    }

    #endregion

    #region Save

    public override Status DoSave()
    {
        // The strings are saved first, then the link record, and then the access row. Each step
        // runs only if the previous one returned Ok.
        Status status = Status.Ok;
        if (Name != null)
        {
            status = Name.Save(Context, "report_template_link_name");
        }

        if (status == Status.Ok && Description != null)
        {
            status = Description.Save(Context, "report_template_link_description");
        }

        if (status == Status.Ok)
        {
            // Captured before base.DoSave so that only a link that was new when the save began
            // gets an access row.
            bool isNew = IsNew;

            status = base.DoSave();

            if (status == Status.Ok && isNew)
            {
                // The access row is made for the login performing the save, not for the UserId
                // property.
                int userId = Context.CurrentLoginId;

                // Id is read after base.DoSave has succeeded, so the row refers to the link just
                // written.
                ReportTemplateAccess userReport = new ReportTemplateAccess(Context)
                {
                    ObjectId = this.Id,
                    ObjectClassId = this.ClassId,
                    UserId = userId,
                    IsVisible = true
                };
                // Its status becomes the result. If this save fails, the link record has already
                // been written.
                status = userReport.Save();
            }
        }
        return status;
    }

    public override Status DoDelete()
    {
        // The link is deleted first. Access cleanup runs only when that delete returns Ok.
        Status status = base.DoDelete();

        if (status == Status.Ok)
        {
            int currentLoginId = Context.CurrentLoginId;

            ReportTemplateAccess userReport = new ReportTemplateAccess(Context);

            Criteria criteria = new Criteria();
            // All three criteria are joined with And: same class, same object id, and the current
            // login. Access rows that belong to other logins are left alone.
            criteria.Add(new Criterion(DocGeneratorEntity2.ReportTemplateAccess,
               ReportTemplateAccessAttributes.ObjectClassId, ClassId), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(DocGeneratorEntity2.ReportTemplateAccess,
               ReportTemplateAccessAttributes.ObjectId, Id), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(DocGeneratorEntity2.ReportTemplateAccess,
                ReportTemplateAccessAttributes.UserId, currentLoginId), Criteria.LogicalOperartors.And);

            // If no matching access row loads, the Ok status from the base delete is returned
            // unchanged.
            if (userReport.Load(criteria) == Status.Ok)
            {
                status = userReport.Delete();
            }
        }
        return status;
    }

    #endregion

    #region Validation

    protected override void InitializeValidationManager()
    {
        base.InitializeValidationManager();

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
            if (m_Name == null
                && Attributes[ReportTemplateLinkAttributes.Name] != null)
            {
                // The attribute is unboxed with a direct (int) cast, so it must hold an int id.
                // The key must match the one DoSave uses.
                m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(
                    "report_template_link_name",
                    (int)Attributes[ReportTemplateLinkAttributes.Name],
                    Context);
                if (m_Name != null)
                    AddHandler((INotifyPropertyChanged)m_Name,
                        m_Name_PropertyChanged);
            }
            return m_Name;
        }
        set
        {
            // Unhooks the old string before replacement so it stops raising Name changes on this
            // link.
            if (m_Name != null)
                RemoveHandler((INotifyPropertyChanged)m_Name,
                    m_Name_PropertyChanged);

            SetAttribute(ReportTemplateLinkAttributes.Name, value, ref m_Name);

            if (m_Name != null)
                AddHandler((INotifyPropertyChanged)m_Name, m_Name_PropertyChanged);
        }
    }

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
            if (m_Description == null
                && Attributes[ReportTemplateLinkAttributes.Description] != null)
            {
                // Lazy load that mirrors Name, using the description key.
                m_Description = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(
                    "report_template_link_description",
                    (int)Attributes[ReportTemplateLinkAttributes.Description],
                    Context);
                if (m_Description != null)
                    AddHandler((INotifyPropertyChanged)m_Description,
                        m_Description_PropertyChanged);
            }
            return m_Description;
        }
        set
        {
            if (m_Description != null)
                RemoveHandler((INotifyPropertyChanged)m_Description,
                    m_Description_PropertyChanged);

            SetAttribute(ReportTemplateLinkAttributes.Description, value, ref m_Description);

            if (m_Description != null)
                AddHandler((INotifyPropertyChanged)m_Description, m_Description_PropertyChanged);
        }
    }

    private void m_Description_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        NotifyPropertyChanged("Description");
    }

    public int ReportId
    {
        get { return (Attributes[ReportTemplateLinkAttributes.ReportId]).CastTo<int>(); }
        set
        {
            // The lazy Report is reset and "Item" is raised only when SetAttribute reports an
            // actual change. Example: setting the same id twice resets the holder once.
            if (SetAttribute(ReportTemplateLinkAttributes.ReportId, value))
            {
                m_Report.Reset();
                NotifyPropertyChanged("Item");
            }
        }
    }

    public ReportTemplate Report
    {
        get
        {
            return m_Report.Value;
        }
        set
        {
            // Assigns through the lazy holder and raises "Report".
            SetObjectProperty<ReportTemplate>("Report",
                                                                               m_Report,
                                                                               value);

        }
    }

    public int UserId
    {
        get { return (Attributes[ReportTemplateLinkAttributes.UserId]).CastTo<int>(); }
        set { SetAttribute(ReportTemplateLinkAttributes.UserId, value); }
    }

    public ReportTemplateParams ReportLinkParams
    {
        get { return (Attributes[ReportTemplateLinkAttributes.ReportLinkParams]).CastTo<ReportTemplateParams>(); }
        set
        {
            // Compares references against the raw attribute. Assigning the instance already stored
            // does nothing, which prevents a duplicate handler.
            if (value != Attributes[ReportTemplateLinkAttributes.ReportLinkParams])
            {
                // ReportLinkParams still returns the old object here, so it is unhooked before
                // SetAttribute overwrites it.
                if (ReportLinkParams != null)
                {
                    RemoveHandler(ReportLinkParams, ItemParams_PropertyChanged);
                }
                SetAttribute(ReportTemplateLinkAttributes.ReportLinkParams, value);
                if (ReportLinkParams != null)
                {
                    AddHandler(ReportLinkParams, ItemParams_PropertyChanged);
                }
            }
        }
    }

    private void ItemParams_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        NotifyPropertyChanged("ItemParams");
    }

    #endregion

    public void ValidateName(ValidationResult result)
    {
        // Reports an error when there is no Name or its Value is null or empty. Example: a Name
        // whose Value is "" fails.
        if (Name == null || string.IsNullOrEmpty(Name.Value))
        {
            result.ErrorMessage = CoreStrings.ReportPersonalizedNameObligatory;
        }
    }
}
