/*
 * Builds the column layouts for the Excel exports of matters, persons, corporate matters, TEC
 * entries, aging, recorded and invoiced activity, sub-ledger and general-ledger transactions and
 * matter preferences. Each public method creates a fresh ExcelDataColumns for one row type, adds
 * one column per AddColumn call (a header, a CellFormatting and a selector that reads the value
 * from a row), and returns the list; no state is kept between calls. Some layouts are decided at
 * call time: BTInfoBureau.IsMultiBureau(context) adds an Office column, grouping enums choose the
 * leading columns, and the aging reports add one amount column per interval returned by BTTEC or
 * BTAccountAging. The selectors are lambdas, so a row is read only when ExcelDataColumns invokes
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Licensing;
using OBVATO.Utilities;
using OBVATO.Utilities.Excel;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Stateless factory: every method returns a new ExcelDataColumns, so a caller can change the
    /// returned list without affecting later exports.
    /// </summary>
    public static class BTExcelColumns
    {
        /// <summary>
        /// Column layout for the summary matter report over MatterReportItem rows; the Office
        /// column is added only when the context has several bureaus, so the sheet can have either
        /// 11 or 12 columns.
        /// </summary>
        public static ExcelDataColumns<MatterReportItem> GetMatterColumns(Context context, bool useDataConversion = true)
        {
            // useDataConversion is only handed to the ExcelDataColumns constructor; this method
            // does not read it.
            ExcelDataColumns<MatterReportItem> columns = new ExcelDataColumns<MatterReportItem>(useDataConversion);

            // Placed before every other AddColumn call, so in a multi-bureau context Office
            // becomes the first column and every other column moves one place to the right.
            if (BTInfoBureau.IsMultiBureau(context))
            {
                columns.AddColumn(ColumnStrings.Col_Office, CellFormatting.Integer, x => x.InfoBureauIdentifiant);
            }

            columns.AddColumn(ColumnStrings.Col_Number, CellFormatting.Integer, x => x.Number);
            columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.Description);
            columns.AddColumn(ColumnStrings.Col_CourtNumber, CellFormatting.Integer, x => x.CourtNumber);
            // This header is a fixed literal rather than a ColumnStrings entry, so it does not
            // change when the ColumnStrings values change.
            columns.AddColumn("Type", CellFormatting.Integer, x => x.TypeString);
            columns.AddColumn(ColumnStrings.Col_ClientSupplier, CellFormatting.Integer, x => x.ClientName);
            columns.AddColumn(ColumnStrings.Col_Responsible, CellFormatting.Integer, x => x.ResponsibleName);
            columns.AddColumn(ColumnStrings.Col_ClientResponsible, CellFormatting.Integer, x => x.ERCActorName);
            // Opened and closed dates are the only columns here that use date formatting; the
            // selectors return Start and End as they are.
            columns.AddColumn(ColumnStrings.Col_OpenedAt, CellFormatting.Date, x => x.Start);
            columns.AddColumn(ColumnStrings.Col_ClosedAt, CellFormatting.Date, x => x.End);
            columns.AddColumn(ColumnStrings.Col_Result, CellFormatting.Integer, x => x.OtherResult);


            return columns;
        }

        /// <summary>
        /// Column layout for the detailed matter report: a fixed list of columns in a fixed order,
        /// with no conditional columns and no use of the context.
        /// </summary>
        public static ExcelDataColumns<BTMatterDetailedReportItem> GetMatterDetailColumns(Context context, bool useDataConversion = true)
        {
            ExcelDataColumns<BTMatterDetailedReportItem> columns = new ExcelDataColumns<BTMatterDetailedReportItem>(useDataConversion);

            // Unlike GetMatterColumns, Office is always present here and sits third, after the
            // matter and client numbers, whatever IsMultiBureau would return.
            columns.AddColumn(ColumnStrings.Col_Number, CellFormatting.Integer, x => x.MatterNumber);
            columns.AddColumn(ColumnStrings.Col_ClientNum, CellFormatting.Integer, x => x.ClientNumber);
            columns.AddColumn(ColumnStrings.Col_Office, CellFormatting.Integer, x => x.Office);
            columns.AddColumn(ColumnStrings.Col_Type, CellFormatting.Integer, x => x.MatterType);
            columns.AddColumn(ColumnStrings.Col_Status, CellFormatting.Integer, x => x.MatterState);
            columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.Description);
            columns.AddColumn(ColumnStrings.Col_ClientId, CellFormatting.Integer, x => x.ClientId);
            columns.AddColumn(ColumnStrings.Col_Client, CellFormatting.Integer, x => x.ClientName);
            columns.AddColumn(ColumnStrings.Col_ClientRef, CellFormatting.Integer, x => x.ClientNoRef);
            columns.AddColumn(ColumnStrings.Col_ERDId, CellFormatting.Integer, x => x.ERDId);
            columns.AddColumn(ColumnStrings.Col_ERD, CellFormatting.Integer, x => x.ERDName);
            columns.AddColumn(ColumnStrings.Col_ERCId, CellFormatting.Integer, x => x.ERCId);
            columns.AddColumn(ColumnStrings.Col_ERC, CellFormatting.Integer, x => x.ERCName);
            columns.AddColumn(ColumnStrings.Col_PayerId, CellFormatting.Integer, x => x.InvoicedToId);
            columns.AddColumn(ColumnStrings.Col_Payer, CellFormatting.Integer, x => x.InvoicedToName);
            columns.AddColumn(ColumnStrings.Col_AttentionId, CellFormatting.Integer, x => x.AttentionId);
            columns.AddColumn(ColumnStrings.Col_Attention, CellFormatting.Integer, x => x.AttentionName);
            columns.AddColumn(ColumnStrings.Col_EmployeeId, CellFormatting.Integer, x => x.EmployeeId);
            columns.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Integer, x => x.EmployeeName);
            // OpenDate, CloseDate, EventDate, OtherDate, NoteDate and LastActivityDate are the
            // columns with date formatting in this layout.
            columns.AddColumn(ColumnStrings.Col_OpenedAt, CellFormatting.Date, x => x.OpenDate);
            columns.AddColumn(ColumnStrings.Col_ClosedAt, CellFormatting.Date, x => x.CloseDate);
            columns.AddColumn(ColumnStrings.Col_Box, CellFormatting.Integer, x => x.Box);
            columns.AddColumn(ColumnStrings.Col_FilingPlace, CellFormatting.Integer, x => x.Storage);
            columns.AddColumn(ColumnStrings.Col_IntervenorId, CellFormatting.Integer, x => x.IntervenorId);
            columns.AddColumn(ColumnStrings.Col_Intervenor, CellFormatting.Integer, x => x.IntervenorName);
            columns.AddColumn(ColumnStrings.Col_ReferenceNumber, CellFormatting.Integer, x => x.IntervenorReferenceNumber);
            columns.AddColumn(ColumnStrings.Col_IntervenorRole, CellFormatting.Integer, x => x.IntervenorRole);
            columns.AddColumn(ColumnStrings.Col_RelationId, CellFormatting.Integer, x => x.IntervenorRelationId);
            columns.AddColumn(ColumnStrings.Col_Relation, CellFormatting.Integer, x => x.IntervenorRelationName);
            columns.AddColumn(ColumnStrings.Col_RelationRole, CellFormatting.Integer, x => x.IntervenorRelationRole);
            columns.AddColumn(ColumnStrings.Col_CourtNumber, CellFormatting.Integer, x => x.CourtNumber);
            columns.AddColumn(ColumnStrings.Col_CourtName, CellFormatting.Integer, x => x.CourtName);
            columns.AddColumn(ColumnStrings.Col_EventLocation, CellFormatting.Integer, x => x.EventLocation);
            columns.AddColumn(ColumnStrings.Col_EventDate, CellFormatting.Date, x => x.EventDate);
            // OtherValue sits under the other-date-type header and is followed by OtherDate, so
            // each row shows a type label next to its date.
            columns.AddColumn(ColumnStrings.Col_OtherDateType, CellFormatting.Integer, x => x.OtherValue);
            columns.AddColumn(ColumnStrings.Col_OtherDate, CellFormatting.Date, x => x.OtherDate);
            // The three money columns (appeal, settlement, risk of loss) use Amount formatting;
            // FixedPriceAmount at the end is the fourth Amount column.
            columns.AddColumn(ColumnStrings.Col_AppealAmount, CellFormatting.Amount, x => x.RecoursAmount);
            columns.AddColumn(ColumnStrings.Col_SettlementAmount, CellFormatting.Amount, x => x.SettlementAmount);
            columns.AddColumn(ColumnStrings.Col_RiskOfLoss, CellFormatting.Amount, x => x.RiskOfLoss);
            columns.AddColumn(ColumnStrings.Col_ClassDef, CellFormatting.Integer, x => x.ClassificationDef);
            columns.AddColumn(ColumnStrings.Col_ClassItem, CellFormatting.Integer, x => x.ClassificationValue);
            columns.AddColumn(ColumnStrings.Col_Note, CellFormatting.Integer, x => x.NoteValue);
            columns.AddColumn(ColumnStrings.Col_NoteDate, CellFormatting.Date, x => x.NoteDate);
            columns.AddColumn(ColumnStrings.Col_LastActivity, CellFormatting.Date, x => x.LastActivityDate);
            columns.AddColumn(ColumnStrings.Col_ExternalMatter, CellFormatting.Integer, x => x.External);
            columns.AddColumn(ColumnStrings.Col_ChinaWall, CellFormatting.Integer, x => x.Restricted);
            columns.AddColumn(ColumnStrings.Col_LastTouch, CellFormatting.Integer, x => x.LastUpdate);
            columns.AddColumn(ColumnStrings.Col_Tarification, CellFormatting.Integer, x => x.PriceMode);
            columns.AddColumn(ColumnStrings.Col_ParentMatter, CellFormatting.Integer, x => x.ParentMatter);
            columns.AddColumn(ColumnStrings.Col_ParentInstance, CellFormatting.Integer, x => x.ParentInstance);
            columns.AddColumn(ColumnStrings.Col_FixedPriceAmount, CellFormatting.Amount, x => x.FixedPriceAmount);

            return columns;
        }

        /// <summary>
        /// Column layout for the detailed person report over BTActorDetailedReportItem rows.
        /// Several headers are built by joining two ColumnStrings entries, so a change to one entry
        /// changes every header that uses it.
        /// </summary>
        public static ExcelDataColumns <BTActorDetailedReportItem> GetPersonsDetailColumns(Context context, bool useDataConversion = true)
        {
            ExcelDataColumns<BTActorDetailedReportItem> columns = new ExcelDataColumns<BTActorDetailedReportItem>(useDataConversion);

            columns.AddColumn(ColumnStrings.Col_Id, CellFormatting.Integer, x => x.ActorId);
            columns.AddColumn(ColumnStrings.Col_Name, CellFormatting.Integer, x => x.Name);
            columns.AddColumn(ColumnStrings.Col_Type, CellFormatting.Integer, x => x.ActorType);
            columns.AddColumn(ColumnStrings.Col_Gender, CellFormatting.Integer, x => x.Genre);
            // One column serves two meanings: its header joins the birth-date and
            // constitution-date labels with " /" and a line break, and both meanings are read from
            // the single DateDebut value.
            columns.AddColumn($"{ColumnStrings.Col_BirthDate} /\n{ColumnStrings.Col_ConstitutionDate}", CellFormatting.Date, x => x.DateDebut);
            // Same pattern for the end of life: deceased date and end date share the DateFin
            // column under a two-line header.
            columns.AddColumn($"{ColumnStrings.Col_DeceasedDate} /\n{ColumnStrings.Col_EndDate}", CellFormatting.Date, x => x.DateFin);
            // Company and employee identifiers share CompanyEmployeeId; the header is the company
            // label plus the id label, then " /" and a line break, then the employee label plus
            // the id label.
            columns.AddColumn($"{ColumnStrings.Col_Company} {ColumnStrings.Col_Id} /\n{ColumnStrings.Col_Employee} {ColumnStrings.Col_Id}", CellFormatting.Integer, x => x.CompanyEmployeeId);
            columns.AddColumn($"{ColumnStrings.Col_Company} {ColumnStrings.Col_Name} /\n{ColumnStrings.Col_Employee} {ColumnStrings.Col_Name}", CellFormatting.Integer, x => x.CompanyEmployeeName);
            // Each contact channel gets a type column followed by a value column (address, phone,
            // email), and the type header is the type label, a space and the channel label.
            columns.AddColumn($"{ColumnStrings.Col_Type} {ColumnStrings.Col_Address}", CellFormatting.Integer, x => x.AddressType);
            columns.AddColumn(ColumnStrings.Col_Address, CellFormatting.Integer, x => x.Address);
            columns.AddColumn($"{ColumnStrings.Col_Type} {ColumnStrings.Col_Phone}", CellFormatting.Integer, x => x.PhoneType);
            columns.AddColumn(ColumnStrings.Col_Phone, CellFormatting.Integer, x => x.Phone);
            columns.AddColumn($"{ColumnStrings.Col_Type} {ColumnStrings.Col_Email}", CellFormatting.Integer, x => x.EmailType);
            columns.AddColumn(ColumnStrings.Col_Email, CellFormatting.Integer, x => x.Email);
            // Both identification headers start with Col_Ids; the first column holds IdType and
            // the second the identifier value itself.
            columns.AddColumn($"{ColumnStrings.Col_Ids} {ColumnStrings.Col_IdNumberDesc}", CellFormatting.Integer, x => x.IdType);
            columns.AddColumn($"{ColumnStrings.Col_Ids} {ColumnStrings.Col_IdNumberValue}", CellFormatting.Integer, x => x.Id);
            columns.AddColumn(ColumnStrings.Col_ClassificationDefinitions, CellFormatting.Integer, x => x.ClassDef);
            columns.AddColumn(ColumnStrings.Col_ClassificationItems, CellFormatting.Integer, x => x.ClassItem);
            columns.AddColumn(ColumnStrings.Col_Note, CellFormatting.Integer, x => x.NoteText);
            // The note date header is built from the note and date labels, and the column uses
            // Integer formatting even though it holds a date.
            columns.AddColumn($"{ColumnStrings.Col_Note} {ColumnStrings.Col_Date}", CellFormatting.Integer, x => x.NoteDate);
            columns.AddColumn($"{ColumnStrings.Col_Contact} {ColumnStrings.Col_Id}", CellFormatting.Integer, x => x.ContactId);
            columns.AddColumn($"{ColumnStrings.Col_Contact} {ColumnStrings.Col_Name}", CellFormatting.Integer, x => x.ContactName);
            columns.AddColumn($"{ColumnStrings.Col_Contact} {ColumnStrings.Col_Role}", CellFormatting.Integer, x => x.ContactLink);
            columns.AddColumn(ColumnStrings.Col_PropertiesGroup, CellFormatting.Integer, x => x.PropertyGroup);
            columns.AddColumn(ColumnStrings.Col_PropertiesItem, CellFormatting.Integer, x => x.PropertyItem);
            columns.AddColumn(ColumnStrings.Col_PropertiesValue, CellFormatting.Integer, x => x.PropertyValue);
            // The four function columns read the Fonctions* properties under headers built from
            // Col_Function and the id, name, role or position label.
            columns.AddColumn($"{ColumnStrings.Col_Function} {ColumnStrings.Col_Id}", CellFormatting.Integer, x => x.FonctionsId);
            columns.AddColumn($"{ColumnStrings.Col_Function} {ColumnStrings.Col_Name}", CellFormatting.Integer, x => x.FonctionsNom);
            columns.AddColumn($"{ColumnStrings.Col_Function} {ColumnStrings.Col_Role}", CellFormatting.Integer, x => x.FonctionsRole);
            columns.AddColumn($"{ColumnStrings.Col_Function} {ColumnStrings.Col_Position}", CellFormatting.Integer, x => x.FonctionsPosition);
            columns.AddColumn(ColumnStrings.Col_Title, CellFormatting.Integer, x => x.Title);

            return columns;
        }


        /// <summary>
        /// Column layout for the corporate matter report. It starts like GetMatterColumns, with the
        /// same optional leading Office column, and then adds entity columns: related entity,
        /// constitution date, fiscal year end, legal form, and current and initial legal system.
        /// </summary>
        public static ExcelDataColumns<CorpoMatterReportItem> GetCorpoMatterColumns(Context context, bool useDataConversion = true)
        {
            ExcelDataColumns<CorpoMatterReportItem> columns = new ExcelDataColumns<CorpoMatterReportItem>(useDataConversion);

            // Same rule as in GetMatterColumns: in a multi-bureau context Office is inserted first
            // and moves every other column one place to the right.
            if (BTInfoBureau.IsMultiBureau(context))
            {
                columns.AddColumn(ColumnStrings.Col_Office, CellFormatting.Integer, x => x.InfoBureauIdentifiant);
            }

            columns.AddColumn(ColumnStrings.Col_Number, CellFormatting.Integer, x => x.Number);
            columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.Description);
            columns.AddColumn(ColumnStrings.Col_ClientSupplier, CellFormatting.Integer, x => x.ClientName);
            columns.AddColumn(ColumnStrings.Col_Responsible, CellFormatting.Integer, x => x.ResponsibleName);
            columns.AddColumn(ColumnStrings.Col_ClientResponsible, CellFormatting.Integer, x => x.ERCActorName);
            columns.AddColumn(ColumnStrings.Col_OpenedAt, CellFormatting.Date, x => x.Start);
            columns.AddColumn(ColumnStrings.Col_ClosedAt, CellFormatting.Date, x => x.End);
            columns.AddColumn(ColumnStrings.Col_RelatedEntity, CellFormatting.Integer, x => x.CorpoActorName);
            columns.AddColumn(ColumnStrings.Col_ConstitutionDate, CellFormatting.Date, x => x.ConstitutionDate);
            // The fiscal year end is turned into text with the standard .NET "m" (month/day)
            // pattern, so only the month and day appear, in the current culture's layout; a null
            // FinancialYearEnd gives an empty string.
            columns.AddColumn(ColumnStrings.Col_FiscalEnd, CellFormatting.Integer, x => x.FinancialYearEnd.HasValue ? x.FinancialYearEnd.Value.ToString("m") : string.Empty);
            columns.AddColumn(ColumnStrings.Col_LegalForm, CellFormatting.Integer, x => x.LegalFormValue);
            columns.AddColumn(ColumnStrings.Col_CurrentSystem, CellFormatting.Integer, x => x.CurrentLegalSystemValue);
            // The selector reads IntialLegalSystemValue, the property name as it is declared on
            // CorpoMatterReportItem.
            columns.AddColumn(ColumnStrings.Col_InitialSystem, CellFormatting.Integer, x => x.IntialLegalSystemValue);
            columns.AddColumn(ColumnStrings.Col_Result, CellFormatting.Integer, x => x.OtherResult);

            return columns;
        }


        /// <summary>
        /// Column layout for the TEC detail report: two dates, three text columns and six amount
        /// columns, with no conditional columns.
        /// </summary>
        public static ExcelDataColumns<TECReportItem> GetTecDetailColumns(Context context, bool useDataConversion = true)
        {
            ExcelDataColumns<TECReportItem> columns = new ExcelDataColumns<TECReportItem>(useDataConversion);
            columns.AddColumn(ColumnStrings.Col_TecDate, CellFormatting.Date, x => x.TecDate);
            // StartTime uses DateTime formatting, so the time of day is kept, while TecDate uses
            // Date formatting.
            columns.AddColumn(ColumnStrings.Col_StartDate, CellFormatting.DateTime, x => x.StartTime);
            columns.AddColumn(ColumnStrings.Col_MatterNumber, CellFormatting.Integer, x => x.MatterNumber);
            columns.AddColumn(ColumnStrings.Col_Code, CellFormatting.Integer, x => x.DefinitionCode);
            columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.Description);
            // Each nullable amount is replaced by 0 when null, so a row with no planned time gives
            // 0 in this cell, and the same holds for the five amount columns that follow.
            columns.AddColumn(ColumnStrings.Col_PlannedTime, CellFormatting.Amount, x => x.PlanifiedTime ?? 0);
            columns.AddColumn(ColumnStrings.Col_RealTime, CellFormatting.Amount, x => x.RealTime ?? 0);
            columns.AddColumn(ColumnStrings.Col_Hon, CellFormatting.Amount, x => x.Honoraires ?? 0);
            columns.AddColumn(ColumnStrings.Col_Qte, CellFormatting.Amount, x => x.Quantity ?? 0);
            columns.AddColumn(ColumnStrings.Col_Outlay, CellFormatting.Amount, x => x.Debours ?? 0);
            columns.AddColumn(ColumnStrings.Col_TotalTec, CellFormatting.Amount, x => x.TotalTEC ?? 0);
            return columns;
        }


        /// <summary>
        /// Column layout for the TEC aging report. groupType chooses the leading identifying
        /// columns, then one amount column is added per configured aging interval, then the totals,
        /// and for Matter grouping only, a fee-mode column at the end.
        /// </summary>
        public static ExcelDataColumns<TECAgingReportItem> GetTecAgingColumns(Context context, TECAgingReportType groupType, bool useDataConversion = true)
        {
            ExcelDataColumns<TECAgingReportItem> columns = new ExcelDataColumns<TECAgingReportItem>(useDataConversion);
            // The if/else chain has no final else: a groupType that matches none of the six
            // branches gets no identifying columns, and the sheet starts directly with the
            // interval amounts.
            if (groupType == TECAgingReportType.Client)
            {
                columns.AddColumn(ColumnStrings.Col_Client, CellFormatting.Integer, x => x.ClientNumber);
                columns.AddColumn(ColumnStrings.Col_Name, CellFormatting.Integer, x => x.ClientName);
            }
            else if (groupType == TECAgingReportType.ERS)
            {
                columns.AddColumn(ColumnStrings.Col_ERCLong, CellFormatting.Integer, x => x.ERCName);
            }
            else if (groupType == TECAgingReportType.ERD)
            {
                columns.AddColumn(ColumnStrings.Col_ERDLong, CellFormatting.Integer, x => x.ERDName);
            }
            else if (groupType == TECAgingReportType.Matter)
            {
                columns.AddColumn(ColumnStrings.Col_Matter, CellFormatting.Integer, x => x.MatterNumber);
                columns.AddColumn(ColumnStrings.Col_Client, CellFormatting.Integer, x => x.ClientName);
                columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.MatterDescription);
            }
            else if (groupType == TECAgingReportType.Employee)
            {
                columns.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Integer, x => x.EmployeeName);
            }
            else if (groupType == TECAgingReportType.MatterEmployee)
            {
                columns.AddColumn(ColumnStrings.Col_Matter, CellFormatting.Integer, x => x.MatterNumber);
                columns.AddColumn(ColumnStrings.Col_Client, CellFormatting.Integer, x => x.ClientName);
                columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.MatterDescription);
                columns.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Integer, x => x.EmployeeName);
            }

            // The interval bounds come from the context, while the attribute list is not tied to
            // the context; the two lists are paired by position, so interval i is read through
            // enums[i].
            List<Tuple<int, int>> intervals = BTTEC.GetIntervals(context);
            List<TECAgingReportAttributes> enums = BTTEC.GetIntervalEnumList();

            // With a null interval list no aging-interval columns are added, and the sheet still
            // gets the total, outlay and fee columns below.
            if (intervals != null)
            {
                // Only the pairs present in both lists become columns: with 5 intervals and 4
                // attributes, 4 columns are added and the fifth interval is ignored, and the same
                // happens the other way round.
                int nbIntervals = Math.Min(intervals.Count, enums.Count);
                for (int i = 0; i < nbIntervals; i++)
                {
                    // Copied into a local declared inside the loop body so that each lambda below
                    // captures its own attribute; a lambda that read enums[i] would capture the
                    // shared loop variable i and run only after the loop, when i equals
                    // nbIntervals.
                    TECAgingReportAttributes intervalEnum = enums[i];
                    Tuple<int, int> intervalInfos = intervals[i];
                    // A non-zero upper bound gives a bounded label: (31, 60) formats
                    // Col_Aging_X_to_Y with 31 and 60. An upper bound of 0 marks the open-ended
                    // last interval: (91, 0) formats Col_AgingMore_X with 91 alone.
                    string intervalLabel = intervalInfos.Item2 != 0 ? string.Format(ColumnStrings.Col_Aging_X_to_Y, intervalInfos.Item1, intervalInfos.Item2) : string.Format(ColumnStrings.Col_AgingMore_X, intervalInfos.Item1);
                    // The header text is fixed now, but the amount is looked up only when a row is
                    // written, through GetAgingByAttribute with this column's attribute.
                    columns.AddColumn(intervalLabel, CellFormatting.Amount, x => x.GetAgingByAttribute(intervalEnum));
                }
            }

            // The total, outlay and fee columns always follow the interval columns, whatever
            // groupType is and even when no intervals were added.
            columns.AddColumn(ColumnStrings.Col_Total, CellFormatting.Amount, x => x.AgingTotal);
            columns.AddColumn(ColumnStrings.Col_Outlay, CellFormatting.Amount, x => x.OutlayTotal);
            columns.AddColumn(ColumnStrings.Col_Hon, CellFormatting.Amount, x => x.FeeTotal);

            // The fee-mode column is added only for Matter grouping; MatterEmployee, even though
            // it also shows matter columns, does not get it.
            if (groupType == TECAgingReportType.Matter)
            {
                columns.AddColumn(ColumnStrings.Col_FeeMode, CellFormatting.Integer, x => x.Facturation);
            }

            return columns;
        }

        /// <summary>
        /// Column layout for the recorded activity report. groupType picks the leading columns, and
        /// six amount columns follow in every case, including billable hours, non-billable hours
        /// and HourPB, which the invoiced version leaves out.
        /// </summary>
        public static ExcelDataColumns<InvoicedActivityViewModel> GetRecordedActivityColumns(Context context, InvoicedActivityViewType groupType, bool useDataConversion = true)
        {
            ExcelDataColumns<InvoicedActivityViewModel> columns = new ExcelDataColumns<InvoicedActivityViewModel>(useDataConversion);

            // The switch has no default branch: a groupType not listed gets only the six trailing
            // amount columns.
            switch (groupType)
            {
                case InvoicedActivityViewType.ByNumberTecDate:
                {                    
                    // ActivityId uses DecimalFixedPoint formatting, not Integer, so the identifier
                    // is written as a number.
                    columns.AddColumn(ColumnStrings.Col_ActivityNo, CellFormatting.DecimalFixedPoint, x => x.ActivityId);
                    columns.AddColumn(ColumnStrings.Col_ActivityDate, CellFormatting.Date, x => x.ActivityStartDate);
                    columns.AddColumn(ColumnStrings.Col_Matter, CellFormatting.Integer, x => x.MatterNumber);
                    columns.AddColumn(ColumnStrings.Col_InvoiceDate, CellFormatting.Date, x => x.InvoiceActivityStartDate);
                    columns.AddColumn(ColumnStrings.Col_InvoiceNumber, CellFormatting.Integer, x => x.InvoiceNumber);
                    columns.AddColumn(ColumnStrings.Col_TecDate, CellFormatting.Date, x => x.TECActivityDate);
                    columns.AddColumn(ColumnStrings.Col_FeeCode, CellFormatting.Integer, x => x.FeeCode);
                    columns.AddColumn(ColumnStrings.Col_FeeRate, CellFormatting.Amount, x => x.FeeRate);
                    columns.AddColumn(ColumnStrings.Col_ActivityCode, CellFormatting.Integer, x => x.ActivityCode);
                    columns.AddColumn(ColumnStrings.Col_ActivityDesc, CellFormatting.Integer, x => x.ActivityDescription);
                    // Here the client name column uses Col_ClientEmployeeFournisseur as its
                    // header; GetInvoicedActivityColumns uses Col_Client for the same ClientName
                    // value.
                    columns.AddColumn(ColumnStrings.Col_ClientEmployeeFournisseur, CellFormatting.Integer, x => x.ClientName);
                    columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.MatterDescription);
                    break;
                } 
                case InvoicedActivityViewType.ByMatter:
                {
                    columns.AddColumn(ColumnStrings.Col_Matter, CellFormatting.Integer, x => x.MatterNumber);
                    columns.AddColumn(ColumnStrings.Col_ClientEmployeeFournisseur, CellFormatting.Integer, x => x.ClientName);
                    columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.MatterDescription);
                    break;
                }
                // Grouping by employee and matter adds only the employee column; no matter column
                // is added in this branch.
                case InvoicedActivityViewType.ByEmployeeMatter:
                {
                    columns.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Integer, x => x.EmployeName);
                    break;
                }
                case InvoicedActivityViewType.ByEmployeeMatterCode:
                {
                    columns.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Integer, x => x.EmployeName);
                    columns.AddColumn(ColumnStrings.Col_Matter, CellFormatting.Integer, x => x.MatterNumber);
                    columns.AddColumn(ColumnStrings.Col_ClientEmployeeFournisseur, CellFormatting.Integer, x => x.ClientName);
                    columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.MatterDescription);
                    break;
                }
                case InvoicedActivityViewType.ByEmployeeMatterTimeCode:
                {
                    columns.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Integer, x => x.EmployeName);
                    columns.AddColumn(ColumnStrings.Col_Code, CellFormatting.Integer, x => x.Code);
                    break;
                }
                case InvoicedActivityViewType.ByCode:
                {
                    columns.AddColumn(ColumnStrings.Col_Code, CellFormatting.Integer, x => x.Code);
                    break;
                } 
            }
           
            // These amounts are added after the switch, so they always come last, in this order,
            // whatever the grouping.
            columns.AddColumn(ColumnStrings.Col_HourFact, CellFormatting.Amount, x => x.HourFact);
            columns.AddColumn(ColumnStrings.Col_TimeNF, CellFormatting.Amount, x => x.HourNotFact);
            columns.AddColumn(ColumnStrings.Col_HourPB, CellFormatting.Amount, x => x.HourPB);
            columns.AddColumn(ColumnStrings.Col_HourFee, CellFormatting.Amount, x => x.HourlyFee);
            columns.AddColumn(ColumnStrings.Col_FixedFee, CellFormatting.Amount, x => x.FixedFee);
            columns.AddColumn(ColumnStrings.Col_Outlay, CellFormatting.Amount, x => x.Outlay);
            return columns;
        }


        /// <summary>
        /// Column layout for the invoiced activity report. It follows GetRecordedActivityColumns
        /// but adds an employee column to the detailed grouping, adds Office for some groupings in
        /// multi-bureau contexts, and ends with four amount columns instead of six.
        /// </summary>
        public static ExcelDataColumns<InvoicedActivityViewModel> GetInvoicedActivityColumns(Context context, InvoicedActivityViewType groupType, bool useDataConversion = true)
        {
            ExcelDataColumns<InvoicedActivityViewModel> columns = new ExcelDataColumns<InvoicedActivityViewModel>(useDataConversion);

            // As in the recorded version there is no default branch, so an unlisted groupType gets
            // only the four trailing amount columns.
            switch (groupType)
            {
                case InvoicedActivityViewType.ByNumberTecDate:
                {
                    columns.AddColumn(ColumnStrings.Col_ActivityNo, CellFormatting.DecimalFixedPoint, x => x.ActivityId);
                    columns.AddColumn(ColumnStrings.Col_ActivityDate, CellFormatting.Date, x => x.ActivityStartDate);
                    columns.AddColumn(ColumnStrings.Col_Matter, CellFormatting.Integer, x => x.MatterNumber);
                    columns.AddColumn(ColumnStrings.Col_InvoiceDate, CellFormatting.Date, x => x.InvoiceActivityStartDate);
                    columns.AddColumn(ColumnStrings.Col_InvoiceNumber, CellFormatting.Integer, x => x.InvoiceNumber);
                    columns.AddColumn(ColumnStrings.Col_TecDate, CellFormatting.Date, x => x.TECActivityDate);
                    columns.AddColumn(ColumnStrings.Col_FeeCode, CellFormatting.Integer, x => x.FeeCode);
                    columns.AddColumn(ColumnStrings.Col_FeeRate, CellFormatting.Amount, x => x.FeeRate);
                    columns.AddColumn(ColumnStrings.Col_ActivityCode, CellFormatting.Integer, x => x.ActivityCode);
                    columns.AddColumn(ColumnStrings.Col_ActivityDesc, CellFormatting.Integer, x => x.ActivityDescription);
                    columns.AddColumn(ColumnStrings.Col_Client, CellFormatting.Integer, x => x.ClientName);
                    columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.MatterDescription);
                    columns.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Integer, x => x.EmployeName);
                    // In multi-bureau contexts Office is added last among this grouping's columns,
                    // just before the shared amount columns; only ByNumberTecDate, ByMatter and
                    // ByEmployeeMatterCode do this.
                    if (BTInfoBureau.IsMultiBureau(context))
                    {
                        columns.AddColumn(ColumnStrings.Col_Office, CellFormatting.Integer, x => x.InfoBureauIdentifiant);
                    }
                    break;
                }
                case InvoicedActivityViewType.ByMatter:
                {
                    columns.AddColumn(ColumnStrings.Col_Matter, CellFormatting.Integer, x => x.MatterNumber);
                    columns.AddColumn(ColumnStrings.Col_Client, CellFormatting.Integer, x => x.ClientName);
                    columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.MatterDescription);
                    if (BTInfoBureau.IsMultiBureau(context))
                    {
                        columns.AddColumn(ColumnStrings.Col_Office, CellFormatting.Integer, x => x.InfoBureauIdentifiant);
                    }
                    break;
                }
                // The two employee-only groupings and ByCode never get an Office column, even in a
                // multi-bureau context.
                case InvoicedActivityViewType.ByEmployeeMatter:
                {
                    columns.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Integer, x => x.EmployeName);
                    break;
                }
                case InvoicedActivityViewType.ByEmployeeMatterCode:
                {
                    columns.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Integer, x => x.EmployeName);
                    columns.AddColumn(ColumnStrings.Col_Matter, CellFormatting.Integer, x => x.MatterNumber);
                    columns.AddColumn(ColumnStrings.Col_Client, CellFormatting.Integer, x => x.ClientName);
                    columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.MatterDescription);
                    if (BTInfoBureau.IsMultiBureau(context))
                    {
                        columns.AddColumn(ColumnStrings.Col_Office, CellFormatting.Integer, x => x.InfoBureauIdentifiant);
                    }
                    break;
                }
                case InvoicedActivityViewType.ByEmployeeMatterTimeCode:
                {
                    columns.AddColumn(ColumnStrings.Col_Employee, CellFormatting.Integer, x => x.EmployeName);
                    columns.AddColumn(ColumnStrings.Col_Code, CellFormatting.Integer, x => x.Code);
                    break;
                }
                case InvoicedActivityViewType.ByCode:
                {
                    columns.AddColumn(ColumnStrings.Col_Code, CellFormatting.Integer, x => x.Code);
                    break;
                }
            }

            // Only billable hours, hourly fee, fixed fee and outlay are written here; the
            // non-billable hours and HourPB of the recorded version are not.
            columns.AddColumn(ColumnStrings.Col_HourFact, CellFormatting.Amount, x => x.HourFact);
            columns.AddColumn(ColumnStrings.Col_HourFee, CellFormatting.Amount, x => x.HourlyFee);
            columns.AddColumn(ColumnStrings.Col_FixedFee, CellFormatting.Amount, x => x.FixedFee);
            columns.AddColumn(ColumnStrings.Col_Outlay, CellFormatting.Amount, x => x.Outlay);
            return columns;
        }

        /// <summary>
        /// Column layout for the financial summary over IndexedSubLedgerTransaction rows.
        /// supplierOnly changes only the headers of the two actor columns, not the properties they
        /// read.
        /// </summary>
        public static ExcelDataColumns<IndexedSubLedgerTransaction> GetFinancialSummaryColumns(Context context, bool supplierOnly, bool useDataConversion = true)
        {
            ExcelDataColumns<IndexedSubLedgerTransaction> columns = new ExcelDataColumns<IndexedSubLedgerTransaction>(useDataConversion);

            // MatterId and Id use DecimalFixedPoint formatting, and Office is added in every case,
            // without the IsMultiBureau check used by the matter layouts.
            columns.AddColumn(ColumnStrings.Col_MatterId, CellFormatting.DecimalFixedPoint, x => x.MatterId);
            columns.AddColumn(ColumnStrings.Col_Id, CellFormatting.DecimalFixedPoint, x => x.Id);
            columns.AddColumn(ColumnStrings.Col_MatterNumber, CellFormatting.Integer, x => x.MatterNumber);
            columns.AddColumn(ColumnStrings.Col_Office, CellFormatting.Integer, x => x.InfoBureauIdentifiant);

            // Both branches read ActorId and ActorName; supplierOnly only decides whether their
            // headers are the supplier labels or the client labels.
            if (supplierOnly)
            {
                columns.AddColumn(ColumnStrings.Col_SupplierID, CellFormatting.DecimalFixedPoint, x => x.ActorId);
                columns.AddColumn(ColumnStrings.Col_Supplier, CellFormatting.Integer, x => x.ActorName);
            }
            else
            {
                columns.AddColumn(ColumnStrings.Col_ClientId, CellFormatting.DecimalFixedPoint, x => x.ActorId);
                columns.AddColumn(ColumnStrings.Col_Client, CellFormatting.Integer, x => x.ActorName);
            }

            columns.AddColumn(ColumnStrings.Col_Date, CellFormatting.Date, x => x.Date);
            columns.AddColumn(ColumnStrings.Col_Number, CellFormatting.Integer, x => x.Number);
            // The GL number and description come from the linked business object; the
            // null-conditional chain gives null when GetBusinessObject() or its GLTransactionRef
            // is null, so such a row has no value in these two cells.
            columns.AddColumn(ColumnStrings.Col_GLNumber, CellFormatting.Integer, x => x.GetBusinessObject()?.GLTransactionRef?.Number);
            columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.GetBusinessObject()?.GLTransactionRef?.Description);
            columns.AddColumn(ColumnStrings.Col_Reference, CellFormatting.Integer, x => x.Reference);
            columns.AddColumn(ColumnStrings.Col_CheckNumber, CellFormatting.Integer, x => x.CheckNumber);
            // The enum values for type and payment mode are turned into their label text by
            // GetLabel before being written.
            columns.AddColumn(ColumnStrings.Col_Type, CellFormatting.Integer, x => x.Type.GetLabel());
            columns.AddColumn(ColumnStrings.Col_Mode, CellFormatting.Integer, x => x.PaymentMode.GetLabel());
            // Each nullable amount falls back to 0, so a transaction with no billing, cashing,
            // balance, provision or trust movement shows 0 in those columns.
            columns.AddColumn(ColumnStrings.Col_Billing, CellFormatting.Amount, x => x.Billing ?? 0);
            columns.AddColumn(ColumnStrings.Col_Cashing, CellFormatting.Amount, x => x.Cashing ?? 0);
            columns.AddColumn(ColumnStrings.Col_Balance, CellFormatting.Amount, x => x.Balance ?? 0);
            columns.AddColumn(ColumnStrings.Col_Provision, CellFormatting.Amount, x => x.Provision ?? 0);
            columns.AddColumn(ColumnStrings.Col_TrustDeposit, CellFormatting.Amount, x => x.ThrustDeposit ?? 0);
            columns.AddColumn(ColumnStrings.Col_TrustWithdrawal, CellFormatting.Amount, x => x.ThrustWithdrawal ?? 0);
            columns.AddColumn(ColumnStrings.Col_TrustBalance, CellFormatting.Amount, x => x.ThrustBalance ?? 0);

            return columns;
        }


        /// <summary>
        /// Column layout for general-ledger transaction rows: a fixed list of 18 columns with no
        /// conditional columns.
        /// </summary>
        public static ExcelDataColumns<GLTransRowViewModel> GetGeneralLedgerColumns(Context context, bool useDataConversion = true)
        {
            ExcelDataColumns<GLTransRowViewModel> columns = new ExcelDataColumns<GLTransRowViewModel>(useDataConversion);
            columns.AddColumn(ColumnStrings.Col_Date, CellFormatting.Date, x => x.TransDate);
            columns.AddColumn(ColumnStrings.Col_Number, CellFormatting.Integer, x => x.Number);
            // The transaction Id uses DecimalFixedPoint formatting, while MatterId and ClientId
            // further down use Integer formatting.
            columns.AddColumn(ColumnStrings.Col_Id, CellFormatting.DecimalFixedPoint, x => x.Id);
            columns.AddColumn(ColumnStrings.Col_Type, CellFormatting.Integer, x => x.TransType);
            columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.Description);
            columns.AddColumn(ColumnStrings.Col_Account, CellFormatting.Integer, x => x.AccountNumber);
            columns.AddColumn(ColumnStrings.Col_Office, CellFormatting.Integer, x => x.Office);
            columns.AddColumn(ColumnStrings.Col_AccountGroup, CellFormatting.Integer, x => x.Group);
            columns.AddColumn(ColumnStrings.Col_AccountName, CellFormatting.Integer, x => x.AccountName);
            columns.AddColumn(ColumnStrings.Col_Debit, CellFormatting.Amount, x => x.Debit);
            columns.AddColumn(ColumnStrings.Col_Credit, CellFormatting.Amount, x => x.Credit);
            columns.AddColumn(ColumnStrings.Col_MatterId, CellFormatting.Integer, x => x.MatterId);
            columns.AddColumn(ColumnStrings.Col_MatterNumber, CellFormatting.Integer, x => x.MatterNumber);
            columns.AddColumn(ColumnStrings.Col_MatterDesc, CellFormatting.Integer, x => x.MatterDescription);
            columns.AddColumn(ColumnStrings.Col_ClientSupplierID, CellFormatting.Integer, x => x.ClientId);
            columns.AddColumn(ColumnStrings.Col_ClientSupplierNumber, CellFormatting.Integer, x => x.ClientNumber);
            columns.AddColumn(ColumnStrings.Col_ClientSupplier, CellFormatting.Integer, x => x.ClientName);
            // The transaction total is the last column, after the debit and credit columns and the
            // matter and client details.
            columns.AddColumn(ColumnStrings.Col_Total, CellFormatting.Amount, x => x.TotalTransAmount);
            return columns;
        }


        /// <summary>
        /// Column layout for the account aging report. Its structure matches GetTecAgingColumns
        /// (identifying columns, interval amounts, totals, then fee mode for Matter grouping), and
        /// supplierOnly switches some headers between client and supplier labels.
        /// </summary>
        public static ExcelDataColumns<AccountAgingReportItem> GetAccountAgingColumns(Context context, AccountAgingReportType groupType, bool supplierOnly, bool useDataConversion = true)
        {
            // The intervals and the attribute list are fetched before any column is added; they
            // are paired by position in the loop below.
            List<Tuple<int, int>> intervals = BTAccountAging.GetIntervals(context);
            List<AccountAgingReportAttributes> enums = BTAccountAging.GetIntervalEnumList();

            ExcelDataColumns<AccountAgingReportItem> columns = new ExcelDataColumns<AccountAgingReportItem>(useDataConversion);
            // A groupType outside the four branches gets no identifying columns, and the sheet
            // starts with the interval amounts.
            if (groupType == AccountAgingReportType.Client)
            {
                // The header depends on supplierOnly, but the value is always ClientNumber; the
                // same holds for ClientName in the Matter branch.
                columns.AddColumn(supplierOnly ? ColumnStrings.Col_Supplier : ColumnStrings.Col_Client, CellFormatting.Integer, x => x.ClientNumber);
                columns.AddColumn(ColumnStrings.Col_Name, CellFormatting.Integer, x => x.ClientName);
            }
            else if (groupType == AccountAgingReportType.ERS)
            {
                // With supplierOnly the header changes to Col_ERSLong, but the value still comes
                // from ERCName; the ERD branch below has no supplier variant.
                columns.AddColumn(supplierOnly ? ColumnStrings.Col_ERSLong : ColumnStrings.Col_ERCLong, CellFormatting.Integer, x => x.ERCName);
            }
            else if (groupType == AccountAgingReportType.ERD)
            {
                columns.AddColumn(ColumnStrings.Col_ERDLong, CellFormatting.Integer, x => x.ERDName);
            }
            else if (groupType == AccountAgingReportType.Matter)
            {
                columns.AddColumn(ColumnStrings.Col_Matter, CellFormatting.Integer, x => x.MatterNumber);
                columns.AddColumn(supplierOnly ? ColumnStrings.Col_Supplier : ColumnStrings.Col_Client, CellFormatting.Integer, x => x.ClientName);
                columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.MatterDescription);
            }

            // A null interval list skips the interval columns, and the total and provision columns
            // are still added.
            if (intervals != null)
            {
                // As in the TEC aging layout, Math.Min keeps only the pairs present in both lists,
                // so an extra interval or an extra attribute produces no column.
                int nbIntervals = Math.Min(intervals.Count, enums.Count);
                for (int i = 0; i < nbIntervals; i++)
                {
                    // A per-iteration local, so that each interval column's lambda keeps its own
                    // attribute instead of sharing the loop counter.
                    AccountAgingReportAttributes intervalEnum = enums[i];
                    Tuple<int, int> intervalInfos = intervals[i];
                    // Upper bound 0 marks the open-ended interval: (0, 30) formats
                    // Col_Aging_X_to_Y with 0 and 30, while (121, 0) formats Col_AgingMore_X with
                    // 121.
                    string intervalLabel = intervalInfos.Item2 != 0 ? string.Format(ColumnStrings.Col_Aging_X_to_Y, intervalInfos.Item1, intervalInfos.Item2) : string.Format(ColumnStrings.Col_AgingMore_X, intervalInfos.Item1);
                    columns.AddColumn(intervalLabel, CellFormatting.Amount, x => x.GetAgingByAttribute(intervalEnum));
                }
            }

            // The total and the bad-debt provision come after all the interval columns.
            columns.AddColumn(ColumnStrings.Col_Total, CellFormatting.Amount, x => x.AgingTotal);
            columns.AddColumn(ColumnStrings.Col_Provision, CellFormatting.Amount, x => x.ProvBadDebt);

            // Only Matter grouping ends with the fee-mode column.
            if (groupType == AccountAgingReportType.Matter)
            {
                columns.AddColumn(ColumnStrings.Col_FeeMode, CellFormatting.Integer, x => x.Facturation);
            }

            return columns;
        }

        /// <summary>
        /// Column layout for the matter preferences report. It has no useDataConversion parameter
        /// and always builds its columns with conversion set to true.
        /// </summary>
        public static ExcelDataColumns<BTMatterPreferencesReportItem> GetMatterPreferencesColumns(Context context)
        {
            ExcelDataColumns<BTMatterPreferencesReportItem> columns = new ExcelDataColumns<BTMatterPreferencesReportItem>(true);

            columns.AddColumn(ColumnStrings.Col_Number, CellFormatting.Integer, x => x.MatterNumber);
            columns.AddColumn(ColumnStrings.Col_Description, CellFormatting.Integer, x => x.Description);
            columns.AddColumn(ColumnStrings.Col_Type, CellFormatting.Integer, x => x.MatterType);
            columns.AddColumn(ColumnStrings.Col_Office, CellFormatting.Integer, x => x.Office);
            columns.AddColumn(ColumnStrings.Col_ClientSupplierNumber, CellFormatting.Integer, x => x.ClientNumber);
            columns.AddColumn(ColumnStrings.Col_ClientSupplier, CellFormatting.Integer, x => x.ClientName);
            columns.AddColumn(ColumnStrings.Col_ERC, CellFormatting.Integer, x => x.ERCName);
            columns.AddColumn(ColumnStrings.Col_ERD, CellFormatting.Integer, x => x.ERDName);
            columns.AddColumn(ColumnStrings.Col_CreditLimit, CellFormatting.Integer, x => x.CreditLimit);
            columns.AddColumn(ColumnStrings.Col_ClientInvoicingNote, CellFormatting.Integer, x => x.ClientInvoicingNote);
            columns.AddColumn(ColumnStrings.Col_MatterInvoicingNote, CellFormatting.Integer, x => x.MatterInvoicingNote);
            columns.AddColumn(ColumnStrings.Col_InvoicingTemplate, CellFormatting.Integer, x => x.InvoicingTemplate);
            // The taxes header is a fixed literal rather than a ColumnStrings entry.
            columns.AddColumn("Taxes", CellFormatting.Integer, x => x.Taxes);
            columns.AddColumn(ColumnStrings.Col_ManageAccountStatement, CellFormatting.Integer, x => x.ManageAccountStatement);
            columns.AddColumn(ColumnStrings.Col_AccountStatementTemplate, CellFormatting.Integer, x => x.AccountStatementTemplate);
            // The boolean-like preferences from here to the end are passed to ExcelDataColumns as
            // they are, with Integer formatting.
            columns.AddColumn(ColumnStrings.Col_ShareInvoiceJZ, CellFormatting.Integer, x => x.UseJurisZone);
            columns.AddColumn(ColumnStrings.Col_ShareAccountStatementJZ, CellFormatting.Integer, x => x.UseJurisZoneStatement);
            columns.AddColumn(ColumnStrings.Col_ImposeFee, CellFormatting.Integer, x => x.HasFeeImpositions);
            columns.AddColumn(ColumnStrings.Col_LimitationOfNewTimeEntries, CellFormatting.Integer, x => x.HasRestrictFeeImposition);
            columns.AddColumn(ColumnStrings.Col_LEDESSystem, CellFormatting.Integer, x => x.HasLEDES);
            columns.AddColumn(ColumnStrings.Col_ElectronicPayment, CellFormatting.Integer, x => x.AllowBankTransfer);
            columns.AddColumn(ColumnStrings.Col_PreauthorizedWithdrawal, CellFormatting.Integer, x => x.PreauthorizedWithdrawl);

            return columns;
        }

        /// <summary>
        /// Turns a nullable flag into a yes or no label taken from CoreStrings.
        /// </summary>
        private static string FromBool(bool? value)
        {
            // Compared with == true, so both null and false give TxtNo; only an actual true gives
            // TxtYes.
            return (value == true) ? CoreStrings.TxtYes : CoreStrings.TxtNo;
        }
    }
}
