/*
 * Builds one shared WPF resource dictionary and lets the UI sizes in it be rescaled at run time.
 * The constructor first records a Dispatcher on JCUIDispatcher, then loads the XAML dictionary and
 * adds eight font and icon sizes, which are converted from point strings to device-independent
 * units. Those eight base values are also copied into public fields. UpdateContentSize always
 * scales from these fields and writes the results back into the dictionary, so repeated calls do
 * not compound.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using OBVATO.Utilities;
using NLog;

namespace OBVATO.Core.UI
{
    public class JCCoreResource : Singleton<JCCoreResource>
    {
        /// <summary>
        /// Filled by the constructor; the getter only rebuilds it if it is still null.
        /// </summary>
        private ResourceDictionary m_Dictionary = null;

        public ResourceDictionary Dictionary
        {
            get
            {
                if (m_Dictionary == null)
                {
                    InitializeDictionary();
                }
                return m_Dictionary;
            }
        }

        #region size setting
        /// <summary>
        /// These are the unscaled base sizes read back from the dictionary, and UpdateContentSize
        /// always multiplies from them rather than from the current dictionary values.
        /// </summary>
        public double DefaultFontSize;
        public double SmallerFontSize;
        public double BiggerFontSize;
        public double TitleFontSize;
        public double DefaultIconSize;
        public double SmallerIconSize;
        public double BiggerIconSize;
        public double TitleIconSize;

        #endregion
        private static void IntializeWPF()
        {
            // A new FrameworkElement takes the Dispatcher of the thread that creates it, so
            // whichever thread first constructs the singleton becomes the recorded dispatcher
            // thread.
            var element = new FrameworkElement();
            JCUIDispatcher.Instance.Current = element.Dispatcher;
        }
        public void InitializeDictionary()
        {
            var dict = new ResourceDictionary();
            // Setting Source loads the XAML entries, and the Add calls below go into the same
            // dictionary. ResourceDictionary.Add throws if the XAML already defines one of these
            // keys.
            dict.Source = new Uri("/OBVATO.Core.UI;component/resource/JCMainDictionary.xaml", UriKind.Relative);

            
            // ConvertFromString returns a boxed double in device-independent units (1pt = 96/72).
            // For example, "10pt" becomes about 13.33, which is why InitializeContentSize can cast
            // each entry with (double).
            LengthConverter converter = new LengthConverter();

            dict.Add("SmallerFontSize", converter.ConvertFromString("8pt"));
            dict.Add("DefaultFontSize", converter.ConvertFromString("10pt"));
            dict.Add("BiggerFontSize", converter.ConvertFromString("12pt"));
            dict.Add("TitleFontSize", converter.ConvertFromString("14pt"));
            dict.Add("SmallerIconSize", converter.ConvertFromString("12pt"));
            dict.Add("DefaultIconSize", converter.ConvertFromString("18pt"));
            dict.Add("BiggerIconSize", converter.ConvertFromString("24pt"));
            dict.Add("TitleIconSize", converter.ConvertFromString("30pt"));
            // Assigned before InitializeContentSize because that method reads through the
            // Dictionary getter. While the field is null, that getter would call
            // InitializeDictionary again.
            m_Dictionary = dict;
            InitializeContentSize();
            
        }

        public JCCoreResource():base()
        {
            IntializeWPF();
            // Calling InitializeDictionary again later replaces the dictionary and resets the base
            // size fields to these defaults.
            InitializeDictionary();
        }

        private void InitializeContentSize()
        {
            DefaultFontSize = (double)Dictionary["DefaultFontSize"];
            SmallerFontSize = (double)Dictionary["SmallerFontSize"];
            BiggerFontSize = (double)Dictionary["BiggerFontSize"];
            TitleFontSize = (double)Dictionary["TitleFontSize"];
            DefaultIconSize = (double)Dictionary["DefaultIconSize"];
            SmallerIconSize = (double)Dictionary["SmallerIconSize"];
            BiggerIconSize = (double)Dictionary["BiggerIconSize"];
            TitleIconSize = (double)Dictionary["TitleIconSize"];
        }

        public void UpdateContentSize(double value)
        {
            // The value is a percentage: 150 gives z = 1.5, so a DefaultFontSize of 13.33 becomes
            // 20. Zero is treated as 100% instead of shrinking every size to nothing; negative
            // values are not guarded.
            var z = value / 100.0;
            if (z == 0)
            {
                z = 1;
            }
            // Indexer assignment overwrites existing keys instead of adding them, so this method
            // can be called any number of times without a duplicate-key error.
            Dictionary["DefaultFontSize"] = DefaultFontSize * z;
            Dictionary["SmallerFontSize"] = SmallerFontSize * z;
            Dictionary["BiggerFontSize"] = BiggerFontSize * z;
            Dictionary["TitleFontSize"] = TitleFontSize * z;
            Dictionary["DefaultIconSize"] = DefaultIconSize * z;
            Dictionary["SmallerIconSize"] = SmallerIconSize * z;
            Dictionary["BiggerIconSize"] = BiggerIconSize * z;
            Dictionary["TitleIconSize"] = TitleIconSize * z;
        }
    }
}
