using System;
using Microsoft.Office.Core;
using OBVATO.Office.Addin;

namespace OBVATO.Hosts
{
    /// <summary>
    /// Office's part for the add-in of part 040 (Office itself is not rebuilt): it creates the add-in's
    /// ribbon, asks it for the custom UI of the window kind, hands it the ribbon UI, then calls the
    /// callbacks that the ribbon markup names for each control, as Office does when it draws the tab.
    /// </summary>
    public static class OfficeHost
    {
        private static readonly string[] s_Controls = { "FenmeRoTab", "DocumentManagement", "OpenButton", "SaveButton", "SaveAsButton", "DocManagementToggle" };

        public static int Run(string[] args)
        {
            string ribbonId = args.Length > 0 ? args[0] : "Microsoft.Word.Document";
            AddinInformations addin = new AddinInformations();
            Ribbon ribbon = new Ribbon { Context = addin };
            addin.AddinRibbon = ribbon;

            string markup = ((IRibbonExtensibility)ribbon).GetCustomUI(ribbonId);
            Console.WriteLine("{0}: {1} characters of ribbon markup", ribbonId, markup == null ? 0 : markup.Length);
            ribbon.Ribbon_Load(new HostRibbonUI());
            foreach (string id in s_Controls)
            {
                HostControl control = new HostControl(id);
                Console.WriteLine("{0}: label \"{1}\", visible {2}, enabled {3}", id, ribbon.GetLabel(control), ribbon.GetVisible(control), ribbon.GetEnabled(control));
            }
            return 0;
        }

        /// <summary>
        /// The ribbon UI that Office hands to Ribbon_Load: it redraws the tab when invalidated.
        /// </summary>
        private class HostRibbonUI : IRibbonUI
        {
            public void Invalidate()
            {
                Console.WriteLine("ribbon invalidated");
            }

            public void InvalidateControl(string controlID)
            {
                Console.WriteLine("control {0} invalidated", controlID);
            }
        }

        /// <summary>
        /// A control of the ribbon markup, as Office passes it to the callbacks.
        /// </summary>
        private class HostControl : IRibbonControl
        {
            public HostControl(string id)
            {
                Id = id;
            }

            public string Id { get; private set; }

            public object Context
            {
                get { return null; }
            }
        }
    }
}
