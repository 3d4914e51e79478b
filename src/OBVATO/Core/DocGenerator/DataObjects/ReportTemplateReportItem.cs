/*
 * Read-only projection of a report template row, built from an attribute collection handed to the
 * constructor. Each property converts one attribute with CastTo, and the class has no setters and
 * no save path. Along with the template's own fields it carries a FamilyName string and an
 * inactive flag.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DocGenerator.DataObjects;

public class ReportTemplateReportItem : BaseReportItem
{
    public ReportTemplateReportItem(JCAttributeCollection attributes, Context context)
        : base(attributes, context)
    {
    }

    public int ClassId
    {
        get { return Attributes[ReportTemplateReportAttributes.ClassId].CastTo<int>(); }
    }

    public string Name
    {
        get { return Attributes[ReportTemplateReportAttributes.Name].CastTo<string>(); }
    }

    public string Description
    {
        get { return Attributes[ReportTemplateReportAttributes.Description].CastTo<string>(); }
    }

    public string LibraryName
    {
        get { return Attributes[ReportTemplateReportAttributes.LibraryName].CastTo<string>(); }
    }

    public string Filename
    {
        get { return Attributes[ReportTemplateReportAttributes.Filename].CastTo<string>(); }
    }

    public int SystemId
    {
        get { return Attributes[ReportTemplateReportAttributes.SystemId].CastTo<int>(); }
    }

    public bool IsInactive
    {
        // Converted with CastTo<bool>, so the result depends on how CastTo handles a stored null.
        get { return Attributes[ReportTemplateReportAttributes.IsInactive].CastTo<bool>(); }
    }

    public string Version
    {
        get { return Attributes[ReportTemplateReportAttributes.Version].CastTo<string>(); }
    }

    public string FamilyName
    {
        get { return Attributes[ReportTemplateReportAttributes.FamilyName].CastTo<string>(); }
    }

}
