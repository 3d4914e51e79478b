/*
 * Gives the list-type names as string constants, so callers share one spelling of each name
 * instead of repeating literals. These are const fields, so C# copies each value into every
 * assembly that uses it at compile time. A changed value therefore reaches another assembly only
 * after that assembly is rebuilt. A constant's name and its value do not always match, as the
 * notes below show, so when comparing against stored data, go by the value.
 */
namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// List Type names quick access class.
  /// The list types are stored in the DB. 
  /// There is no control done for unknown or user-defined cases. It is up to the programmer to 
  /// stay consistant with the string list.
  /// </summary>
  public static class ListTypeNames
  {
    public const string StringListName = "string_list_name";
    /// <summary>
    /// Phone, email and address types each come as a physical/moral pair with distinct values, one
    /// for each of the two actor kinds.
    /// </summary>
    public const string PhysicalPhoneType = "physical_phone_type";
    public const string MoralPhoneType = "moral_phone_type";
    public const string PhysicalEmailType = "physical_email_type";
    public const string MoralEmailType = "moral_email_type";
    public const string PhysicalAddressType = "physical_address_type";
    public const string MoralAddressType = "moral_address_type";
    public const string CountryName = "country_name";
    public const string StateName = "state_name";
    public const string ContactRole = "contact_role";
    public const string ParticipantRole = "participant_role";
    public const string ParticipantSubRole = "participant_sub_role";
    public const string EmployeePosition = "employee_position";
    /// <summary>
    /// Named ActivitySectorDescription, but its value is activity_sector, without that suffix.
    /// </summary>
    public const string ActivitySectorDescription = "activity_sector";
    public const string IdNumberType = "id_number_type";
    public const string CurrencyName = "currency_name";
    public const string PhysicalActorOccupation = "physical_actor_occupation";
    public const string PhysicalActorTitle = "physical_actor_title";
    public const string PhysicalActorMaritalStatus = "physical_actor_marital_status";
    public const string BusinessObjectPropertyDescription = "property_definition_description";
    public const string BusinessObjectPropertyCategory = "property_definition_category";
    public const string ClassificationDefName = "classification_def_name";
    public const string ClassificationItemValue = "classification_item_value";
    public const string TimetableTemplateName = "timetable_template_name";
    public const string EventTemplateDescription = "event_template_description";
    public const string HolidayName = "holiday_name";
    public const string StatutoryHolidaysName = "statutory_holidays_name";
    public const string RoleName = "role_name";
    /// <summary>
    /// The value is the short form permission_def_desc, not the constant's full name.
    /// </summary>
    public const string PermissionDefinitionDescription = "permission_def_desc";
    public const string OtherNameType = "other_name_type";
    public const string ActivityDefinitionDescription = "activity_definition_description";
    public const string StenographyDefinition = "stenography_definition";
    /// <summary>
    /// The value starts with ledger_ and drops the word name: ledger_system_account.
    /// </summary>
    public const string SystemAccountName = "ledger_system_account";
    public const string TaxName = "tax_name";
    public const string TaxGroupName = "tax_group_name";
    public const string GLAccountName = "gl_account_name";
    /// <summary>
    /// The financial template constants use the word model in their values: financial_model_name
    /// and financial_model_description.
    /// </summary>
    public const string FinancialTemplateName = "financial_model_name";
    public const string FinancialTemplateDescription = "financial_model_description";
    public const string ReportTemplateName = "report_template_name";
    public const string AccountingIntegrationAccount = "accounting_integration_account";
    public const string MatterPricingMode = "matter_pricing_mode";
    /// <summary>
    /// Named FormItemLabel, but its value is form_item.
    /// </summary>
    public const string FormItemLabel = "form_item";
    public const string FormName = "form_name";
    public const string FormGroupName = "form_group_name";
    public const string DashboardItemName = "dashboard_item_name";
    public const string DashboardItemDescription = "dashboard_item_description";
    public const string DashboardItemLinkName = "dashboard_item_link_name";
    public const string JurisdictionCourtName = "jurisdiction_court_name";
    public const string JudicialDistrictName = "judicial_district_name";
    public const string CourthouseName = "courthouse_name";
    public const string JurisdictionChamberName = "jurisdiction_chamber_name";
    public const string AccessTypeDescription = "access_type_description";
    public const string FileDefinitionName = "file_definition_name";
    public const string FileDefinitionDescription = "file_definition_description";
    public const string ReportTemplateLinkName = "report_template_link_name";
    public const string ReportTemplateLinkDescription = "report_template_link_description";
    public const string ReportTemplateFamilyName = "report_template_family_name";
    public const string ReportTemplateFamilyDescription = "report_template_family_description";
    /// <summary>
    /// This follows the link and family pairs rather than ReportTemplateName; the order here
    /// carries no meaning, since each constant stands alone.
    /// </summary>
    public const string ReportTemplateDescription = "report_template_description";
  }
}
