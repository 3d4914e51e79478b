/*
 * Progress window for a transfer: the constructor binds the window to itself, so the XAML reads
 * IsUpload, Maximum, Value, Description and Details directly. Callers drive progress through Reset
 * and IncrementValue. Each setter raises PropertyChanged only when the value really changes, and
 * that keeps the bindings in step. Closing is blocked until a DialogResult exists.
 */
using OBVATO.Core.Extensions;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Jaltetro.Common
{
    /// <summary>
    /// Logique d'interaction pour JaltetroTransfertWindow.xaml
    /// </summary>
    public partial class JaltetroTransfertWindow : JCCoreWindow, System.ComponentModel.INotifyPropertyChanged, IJCProgress
    {
        bool m_IsUpload = false;
        long m_Maximum;
        long m_Value;
        string m_Description;
        string m_Details;

        public JaltetroTransfertWindow(bool isUpload)
        {
            InitializeComponent();

            Title = UIString.Ctrl_TransfertCaption;

            // Maximum starts at 1 rather than the field's default 0. Because 0 to 1 is a change, a
            // notification is raised here.
            Maximum = 1;

            // If isUpload is false, nothing is raised, since the field already holds false.
            IsUpload = isUpload;

            // This is set last, so bindings first read the values assigned above.
            this.DataContext = this;
        }

        public bool IsUpload
        {
            get
            { 
                return m_IsUpload; 
            }
            set
            {
                if (m_IsUpload != value)
                {
                    m_IsUpload = value;

                    NotifyPropertyChanged(nameof(IsUpload));
                }
            }       
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propertyName)
        {
            // If nothing is subscribed, such as before bindings attach, no event is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        void DataPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The property name is passed to the overridable hook, which does nothing in this
            // class.
            OnDataPropertyChanged(e.PropertyName);
        }

        public virtual void OnDataPropertyChanged(string propertyName)
        {
        }

        public void IncrementValue(string description = null, string details =  null)
        {
            // A null description clears the text that was shown.
            this.Description = description;

            // Value goes up by one per call, for example 3 becomes 4. It is not clamped to
            // Maximum.
            this.Value = this.Value + 1;
        }

        public void Reset(string description = null)
        {
            // Reset returns Value to 0 and leaves Maximum as it was.
            this.Description = description;

            this.Value = 0;
        }

        //--------------------------------------------------
        public long Maximum
        {
            get
            {
                return m_Maximum;
            }
            set
            {
                if (m_Maximum != value)
                {
                    m_Maximum = value;

                    NotifyPropertyChanged(nameof(Maximum));
                }
            }
        }

        //--------------------------------------------------
        public long Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                if (m_Value != value)
                {
                    m_Value = value;

                    NotifyPropertyChanged(nameof(Value));
                }
            }
        }

        //--------------------------------------------------
        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                if (m_Description != value)
                {
                    m_Description = value;

                    NotifyPropertyChanged(nameof(Description));
                }
            }
        }

        //--------------------------------------------------
        public string Details
        {
            get
            {
                return m_Details;
            }
            set
            {
                if (m_Details != value)
                {
                    m_Details = value;

                    NotifyPropertyChanged(nameof(Details));
                }
            }
        }

        private void JCCoreWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled while DialogResult is null, for example when the user clicks
            // the title-bar close button. Setting DialogResult to true or false lets the window
            // close.
            e.Cancel = !this.DialogResult.HasValue;
        }
    }
}
