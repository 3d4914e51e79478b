/*
 * Supplies the single filter of the template guide report, a yes/no filter on the HasGuide
 * attribute. GetAllFilters and GetDefaultFilters both return just that filter, so Initialize
 * always adds it, and CreateFilter builds it by its key while other keys go to the base
 * collection.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Extensions;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class TemplateGuideReportFilters : FilterCollection
    {
        public const string c_HasGuide = "HasGuide";

        public TemplateGuideReportFilters(Context context) : base(context)
        {
        }

        /// <summary>
        /// Adds the filter before base.Initialize runs; AddRange is skipped when the default set is
        /// null or empty.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            var defaults = this.GetDefaultFilters(loadItems);
            if (defaults != null && defaults.Any())
            {
                this.AddRange(defaults);
            }
            base.Initialize(loadItems);
        }

        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            if (key == c_HasGuide)
            {
                return CreateHasGuideFilter(loadItems);
            }

            return base.CreateFilter(key, loadItems);
        }

        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var result = new List<IFilter>();

            result.Add(CreateHasGuideFilter(loadItems));

            return result;
        }

        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return this.GetAllFilters(loadItems);
        }

        #region Private method

        /// <summary>
        /// No entity is given, only the HasGuide attribute, which is also the alias; items map 0 to
        /// Yes and 1 to No.
        /// </summary>
        private IFilter CreateHasGuideFilter(bool loadItems = true)
        {
            BooleanArrayINFilter f = new BooleanArrayINFilter(CoreStrings.HasGuideFilter, c_HasGuide, null, TemplateGuideReportAttributes.HasGuide)
            {
                AsAlias = TemplateGuideReportAttributes.HasGuide
            };
            if (loadItems)
            {
                f.Add(new FilterItem(0, CoreStrings.TxtYes));
                f.Add(new FilterItem(1, CoreStrings.TxtNo));
            }

            return f;
        }

        #endregion
    }

}
