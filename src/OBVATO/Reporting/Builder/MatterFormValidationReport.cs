/*
 * Produces one validation row for each classification-item combination of every form dependency in
 * every form group. For each group the dependencies are loaded, and each dependency's array of
 * classification item ids is resolved to three things: classification items, the forms that BTForm
 * links to that group and combination and that have no End value, and the employees BTForm links
 * in the same way. Lookups by id go through JCCache helpers that all rows share.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OBVATO.Core.BaseObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Reporting.Builder
{
    public class MatterFormValidationReport : BaseReport, IReportBuilder
    {
        public MatterFormValidationReport(Context context) : base(context)
        {
            Title = "Title";
            SubTitle = "";
        }

        public override int GetReportSystemId()
        {
            return Classes.ReportSystemIds.FormLink;
        }

        public override ReportBuilderParams GetAvailableParams()
        {
            return base.GetAvailableParams();
        }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            List<RpMatterFormValidation> lstValid = new List<RpMatterFormValidation>();

            FormGroupCollection col = new FormGroupCollection(Context);
            col.Load();
            foreach (FormGroup group in col)
            {
                FormDependencyCollection deps = new FormDependencyCollection(group, Context);
                deps.Load();

                var cids = deps.Select(x => x.ClassificationItemIds);
                foreach (int[] c in cids)
                {
                    // BTForm's id queries run here, but these Select and Where calls are deferred
                    // LINQ, so the cache lookups and the End filter run only when
                    // RpMatterFormValidation or a later reader enumerates them.
                    var cis = c.Select(x => GetClassificationItem(x));
                    var forms = BTForm.GetFormIds(Context, group.Id, c).Select(x => GetForm(x)).Where(x => !x.End.HasValue);
                    var employees = BTForm.GetEmployeeIds(Context, group.Id, c).Select(x => GetEmployee(x));

                    RpMatterFormValidation item = new RpMatterFormValidation(group, cis, forms, employees);
                    lstValid.Add(item);
                }
            }

            return lstValid;
        }

        private ClassificationItem GetClassificationItem(int id)
        {
            // The key combines the type, this report's prefix with the id, and the Context, so the
            // three helpers differ by type and the id tells entries apart. 60 is passed as the
            // cache lifetime argument.
            string key = JCCache.Instance.ComputeKey(typeof(ClassificationItem), "MatterFormValidationReport" + id.ToString(), Context, "");
            return JCCache.Instance.AddOrGetExisting(key, 60d, () =>
            {
                return ClassificationItemCreator.Instance.Create(id, Context);
            });
        }

        private Form GetForm(int id)
        {
            string key = JCCache.Instance.ComputeKey(typeof(Form), "MatterFormValidationReport" + id.ToString(), Context, "");
            return JCCache.Instance.AddOrGetExisting(key, 60d, () =>
            {
                return FormCreator.Instance.Create(id, Context);
            });
        }

        private Employee GetEmployee(int id)
        {
            string key = JCCache.Instance.ComputeKey(typeof(Employee), "MatterFormValidationReport" + id.ToString(), Context, "");
            return JCCache.Instance.AddOrGetExisting(key, 60d, () =>
            {
                return EmployeeCreator.Instance.Create(id, Context);
            });
        }

        public override long GetCount()
        {
            return 0;
        }

        public override string DataName => "Data";
    }
}
