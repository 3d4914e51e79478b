/*
 * Shared base for the benchmark reports: it sets the language code from the current culture and
 * resolves which matter a report should use. GetCount reports zero for every benchmark report.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Globalization;
using System.Linq;
using OBVATO.Core.Benchmark;
using OBVATO.Core.DocGenerator.BusinessTools;

namespace OBVATO.Reporting.Builder
{
    public abstract class BenchmarkBaseReport : BaseReport
    {
        public BenchmarkBaseReport(Context context) : base(context)
        {
            // Two-letter ISO code of the current culture, such as "fr" for a French culture.
            LanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }

        //Utility
        protected int? GetMatterId()
        {
            // With no selected matters, loads at most two by ascending ID: exactly one becomes the
            // default, while none, several or a failed load give null. Otherwise the first
            // selected matter is used.
            if (MatterIds == null || MatterIds.Count() == 0)
            {
                IndexedMatterCollection matters = new IndexedMatterCollection(Context);
                matters.SortDescriptor.Add(IndexedDataEntity.Matter, StandardAttributes.ID,
                                         SortOrder.ASCENDING);
                if (matters.Load(0, 2)  == Status.OK)
                {
                    if (matters.Count == 1)
                    {
                        return matters.First().Id;
                    }
                }
            }
            else
            {
                return MatterIds.First();
            }

            return null;
        }

        public override long GetCount()
        {
            return 0;
        }
    }
}
