using OBVATO.Core.DataObjects;
using OBVATO.Core.Security.UI.DataSourceProvider.Implementations.GroupLevel2;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Query;
using OBVATO.Core.UI.Security.DataSourceProvider.MenuItems;
using OBVATO.Core.UI.WPF.Viewer.ReportTemplateViewer;
using OBVATO.Core.UI.WPF.Viewer.WindowViewer;
using OBVATO.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Composant permettant la selection d'un modèle de rapport
    /// </summary>
    public partial class JCReportTemplateSelectionControl : JCCoreControl
    {
        #region Properties
        // get the context used to compute the search list
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(Context), typeof(JCReportTemplateSelectionControl),
                new FrameworkPropertyMetadata(Singleton<Contexts>.Instance.CurrentContext));

        // the Template Name to display
        public static readonly DependencyProperty TemplateNameProperty =
            DependencyProperty.Register("TemplateName", typeof(string), typeof(JCReportTemplateSelectionControl),
                new FrameworkPropertyMetadata(string.Empty,
                    System.Windows.FrameworkPropertyMetadataOptions.None,
                    new PropertyChangedCallback(OnActorNameChanged))
                {
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    BindsTwoWayByDefault = false,
                });

        // the Template Id to retrieve
        public static readonly DependencyProperty TemplateIdProperty =
            DependencyProperty.Register("TemplateId", typeof(int?), typeof(JCReportTemplateSelectionControl),
                new FrameworkPropertyMetadata(null)
                {
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    BindsTwoWayByDefault = true,
                });

        // the Template System Id 
        public static readonly DependencyProperty TemplateSystemIdProperty =
            DependencyProperty.Register("TemplateSystemId", typeof(int?), typeof(JCReportTemplateSelectionControl),
                new FrameworkPropertyMetadata(null));

        // Is Nullable
        public static readonly DependencyProperty IsNullableProperty =
          DependencyProperty.Register("IsNullable", typeof(bool), typeof(JCReportTemplateSelectionControl),
              new FrameworkPropertyMetadata(false) { });


        // get the context used to compute the search list
        public Context Context
        {
            get { return (Context)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        /// <summary>
        /// Called when the TemplateName has changed.
        /// when we want to update the search text, we change this field. This one update the other cascade
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="args"></param>
        static void OnActorNameChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is JCReportTemplateSelectionControl actorSelectionControl)
            {
                // Setting TemplateName from code rewrites the search text, which fires TextChanged
                // and marks the control dirty; the flag is cleared right after so that a
                // programmatic update does not trigger a lookup on the next focus loss.
                actorSelectionControl.PART_SearchTxt.Text = actorSelectionControl.TemplateName;
                actorSelectionControl.m_IsDirty = false;
            }
        }
        /// <summary>
        /// The template name
        /// </summary>
        public string TemplateName
        {
            get { return (string)GetValue(TemplateNameProperty); }
            set { SetValue(TemplateNameProperty, value); }
        }

        public int? TemplateId
        {
            get { return (int?)GetValue(TemplateIdProperty); }
            set { SetValue(TemplateIdProperty, value); }
        }
        public int? TemplateSystemId
        {
            get { return (int?)GetValue(TemplateSystemIdProperty); }
            set { SetValue(TemplateSystemIdProperty, value); }
        }
        public bool IsNullable
        {
            get { return (bool)GetValue(IsNullableProperty); }
            set { SetValue(IsNullableProperty, value); }
        }

        #endregion

        #region Privates fields

        /// <summary>
        /// True while the search text differs from the last resolved or assigned name.
        /// </summary>
        private bool m_IsDirty;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public JCReportTemplateSelectionControl()
        {
            InitializeComponent();
            GotKeyboardFocus += JCReportTemplateSelectionControl_GotKeyboardFocus;
        }

        /// <summary>
        /// The user can leave the search field and then tab away or mvoe to another field.
        /// Make sure the control behaves like everything else on the app.
        /// 
        /// </summary>
        private void JCReportTemplateSelectionControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus that lands on the control itself, not on a child, is passed to the next
            // element in tab order, so tabbing in reaches the search box instead of stopping on
            // the container.
            if (e.OriginalSource == this)
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Called when the user leave the text input.
        /// we use this event because we must validate the text after the user define the last caracter.
        /// </summary>
        private void PART_SearchTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            // The lookup runs only when the user has typed since the last resolved value, so
            // tabbing through an unchanged field keeps the current TemplateId.
            if (m_IsDirty)
            {
                SetTemplate();
            }
        }

        #endregion
        /// <summary>
        /// Called when the test has change.
        /// </summary>
        private void PART_SearchTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every keystroke marks the text dirty; the lookup is deferred to focus loss so
            // partial text is never resolved.
            m_IsDirty = true;
        }

        private void listBtn_Click(object sender, RoutedEventArgs e)
        {
            // Forces a lookup even on empty text instead of clearing the selection.
            SetTemplate(false);
        }

        private void SetTemplate(Boolean removeRefOnEmpty = true)
        {
            string search = PART_SearchTxt.Text;

            // An empty search with removeRefOnEmpty true clears the reference. The list button
            // passes false, so even an empty search goes to the lookup, letting the user browse
            // all templates.
            if (!string.IsNullOrEmpty(search) || !removeRefOnEmpty)
            {
                // When no similar template is found, TemplateId and the dirty flag stay as they
                // were, so the next focus loss tries the lookup again.
                var dto = ReportTemplateHelper.LookForSimilarTemplate(Context, search, TemplateSystemId);
                if (dto != null)
                {
                    TemplateId = dto.Id;
                    m_IsDirty = false;
                }
            }
            else
            {
                // An empty field gives null only when IsNullable is set; otherwise the id becomes
                // 0, so bound sources that take a plain int never receive null.
                TemplateId = IsNullable ? null : (int?)0;
                m_IsDirty = false;
            }
        }
    }
}
