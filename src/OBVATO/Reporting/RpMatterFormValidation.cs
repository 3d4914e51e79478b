/*
 * Builds one row of a form validation report from a form group, its classification items, its
 * forms and its employees. Section values, form names and employee names are each joined into text
 * with one entry per line. The row is flagged when the group does not map to exactly one form or
 * has no employee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools;
using OBVATO.Core;
using OBVATO.Utilities;

namespace OBVATO.Reporting
{
    public class RpMatterFormValidation
    {
        public RpMatterFormValidation(FormGroup formGroup, IEnumerable<ClassificationItem> items, IEnumerable<Form> forms, IEnumerable<Employee> employees)
        {

            Sections = string.Join(Environment.NewLine, items.Select(x => x.Value.Value));

            // Two forms count as an error just as no form does: a count of 2 or 0 gives true, and
            // only a count of 1 gives false.
            FormHasError = !(forms.Count() == 1);

            if (!forms.Any())
            {
                // With no form, GroupName and GroupId keep their defaults (null and 0) even when
                // formGroup was supplied.
                Forms = "<N/A>";
            }
            else
            {
                Forms = string.Join(Environment.NewLine, forms.Select(x => x.Name.Value));
                GroupName = formGroup != null && formGroup.Name != null ? formGroup.Name.Value : string.Empty;
                GroupId = formGroup != null ? formGroup.Id : 0;
            }

            EmployeeHasError = employees.Count() == 0;

            if (!employees.Any())
            {
                Employees = "<N/A>";
            }
            else
            {
                // An employee without an actor still adds an empty line, so the employees and the
                // lines stay in the same order.
                Employees = string.Join(Environment.NewLine, employees.Select(x => x.Actor != null ? x.Actor.DisplayName : string.Empty));
            }

        }

        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public string Sections { get; set; }
        public string Forms { get; set; }
        public bool FormHasError { get; set; }
        public string Employees { get; set; }
        public bool EmployeeHasError { get; set; }
    }

}
