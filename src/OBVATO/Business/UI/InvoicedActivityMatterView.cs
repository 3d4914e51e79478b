/*
 * Defines the matter-level grid of invoiced activity: the columns, custom filters and default sort
 * for rows of type RpInvoicedActivityMatterModel, added through overrides of
 * InvoicedActivityBaseView. The bureau column and the bureau filter are added only when
 * BTInfoBureau.IsMultiBureau returns true for the context. The first column shows an icon from
 * JCInvoicedActivityMatteIconConverter, which builds an IndexedMatter from the row's MatterId and
 * passes it to JCIndexedMatterIconConverter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using OBVATO.Core.UI;
using OBVATO.Reporting.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core;
using OBVATO.Core.Filter;
using OBVATO.Core.UI.Model.Filters;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataObjects;
using System.Windows.Data;
using System.Globalization;

namespace OBVATO.Business.UI
{
    public class InvoicedActivityMatterView : InvoicedActivityBaseView
    {
        public InvoicedActivityMatterView(System.Collections.IList collection, OBVATO.Utilities.Helpers.DateRange reportRange, JCContainerManager containerManager, int reportId)
            : base(collection, reportRange, containerManager, reportId)
        {
            // Every column's UniqueTag is this prefix plus the bound property name, so changing it
            // changes each tag built in AddViewColumns.
            ModelUniqueTag = "InvoicedActivityMatterView";
        }

        #region Abstract Methodes

        public override void AddViewColumns()
        {
            // The icon column binds to MatterId, so the converter receives that value rather than
            // the row, and its Convert casts it to int.
            ColumnDefinitions.Add(new JCIconColumnDefinition(BUIStrings.DocumentsType, "MatterId", new JCInvoicedActivityMatteIconConverter(Context), false)
            {
                IsReadOnly = true,
                UniqueTag = ModelUniqueTag + ".MatterId"
            });
            // The same check guards the bureau filter in InitViewFilters.
            if (BTInfoBureau.IsMultiBureau(Context))
            {
                ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.BureauTitle, "InfoBureauIdentifiant", false, false, null, null)
                {
                    IsReadOnly = true,
                    IsSortable = true,
                    UniqueTag = ModelUniqueTag + ".InfoBureauIdentifiant"
                });
            }
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtMatter, "MatterNumber", true, false, null, null)
            {
                IsReadOnly = true,
                IsSortable = true,
                NameFunc = () => { return UIStrings.TxtMatter; },
                UniqueTag = ModelUniqueTag + ".MatterNumber"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtClient, "ClientName", true, false, null, null)
            {
                IsReadOnly = true,
                IsSortable = true,
                NameFunc = () => { return UIStrings.TxtClient; },
                UniqueTag = ModelUniqueTag + ".ClientName"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDescription, "MatterDescription", true, false, null, null)
            {
                IsReadOnly = true,
                IsSortable = true,
                NameFunc = () => { return UIStrings.TxtDescription; },
                UniqueTag = ModelUniqueTag + ".MatterDescription"
            });
        }

        public override void InitViewFilters()
        {
            // Base filters for the row type are set up first, and the filters below are appended
            // to CustomFilters after them.
            InitializeCustomFilters(typeof(RpInvoicedActivityMatterModel));

            if (BTInfoBureau.IsMultiBureau(Context))
            {
                // The first delegate reads the row's InfoBureauId and the second its
                // InfoBureauIdentifiant; both cast the row, so any item of another type makes the
                // cast throw.
                CustomFilters.Add(new JCDelegateFilter(CoreStrings.BureauTitle,
                        (x) => { return ((RpInvoicedActivityMatterModel)x).InfoBureauId; },
                        (x, y) => { return ((RpInvoicedActivityMatterModel)x).InfoBureauIdentifiant; }
                ));
            }

            // Each property filter finds its property by name through reflection, and GetProperty
            // returns null when no public property has that name, so these strings must match the
            // model's property names exactly.
            CustomFilters.Add(new JCPropertyFilter()
            {
                NameFunc = () => { return UIStrings.TxtTypeGeneral; },
                Property = typeof(RpInvoicedActivityMatterModel).GetProperty("MatterType")
            });

            CustomFilters.Add(new JCPropertyFilter()
            {
                NameFunc = () => { return CoreStrings.MatterRoleMatterResponsible; },
                Property = typeof(RpInvoicedActivityMatterModel).GetProperty("ERDName")
            });

            CustomFilters.Add(new JCPropertyFilter()
            {
                NameFunc = () => { return CoreStrings.MatterRoleClientResponsible; },
                Property = typeof(RpInvoicedActivityMatterModel).GetProperty("ERCName")
            });

            // One classification filter is added per classification definition for Matter, and
            // each links a row to its classifications through MatterId.
            foreach(var def in BTClassification.GetClassificationDef(Context, typeof(Matter)))
            {
                CustomFilters.Add(new JCClassificationFilter(def
                    , x => x.CastTo<RpInvoicedActivityMatterModel>().MatterId, typeof(Matter)));
            }
        }

        public override void AttachCollection()
        {
            // The base call runs first so that CollectionView exists before the default sort is
            // added to it; if it is still null, no sort is set.
            base.AttachCollection();

            if (CollectionView != null)
            {
                CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("MatterNumber", System.ComponentModel.ListSortDirection.Ascending));
            }
        }

        #endregion //Abstract Methodes

        #region IInvoicedActivityModel

        public override InvoicedActivityMainModel.InvoicedActivityViewType View
        {
            // Identifies this view as the Matters variant of the invoiced activity views.
            get { return InvoicedActivityMainModel.InvoicedActivityViewType.Matters; }
        }

        #endregion // IInvoicedActivityModel
    }

    /// <summary>
    /// One-way converter from a matter id to that matter's icon, reusing
    /// JCIndexedMatterIconConverter on an IndexedMatter built with the context passed in.
    /// </summary>
    public class JCInvoicedActivityMatteIconConverter : JCBaseConverter
    {
        #region JCBaseTimeActivityIconConverter

        private JCIndexedMatterIconConverter converter;
        private Context context;

        public JCInvoicedActivityMatteIconConverter(Context context)
        {
            converter = new JCIndexedMatterIconConverter();
            this.context = context;
        }

        // Value is MatterId (int)
        public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The value is unboxed to int, so any non-null value of another type throws
                // InvalidCastException.
                int matterId = (int)value;
                // The IndexedMatter comes from the shared IndexedMatterCreator instance, using the
                // context stored at construction.
                var indexedMatter = (IndexedMatter)Singleton<IndexedMatterCreator>.Instance.Create(matterId, context);

                return converter.Convert(indexedMatter, targetType, parameter, culture);
            }
            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting an icon back to a matter id is not supported, and every call throws.
            throw new NotImplementedException("Cannot convert back!");
        }

        #endregion // JCBaseTimeActivityIconConverter
    }
}
