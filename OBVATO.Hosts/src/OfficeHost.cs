using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;
using Microsoft.Office.Core;
using OBVATO.Office.Addin;

namespace OBVATO.Hosts
{
    /// <summary>
    /// Office's part for the add-ins (Office itself is not rebuilt): it loads the add-in of an Office program
    /// with that program's application (the web add-ins of OBVATO.Office.AddIn.Word.Web, .Excel.Web,
    /// OBVATO.Office.Addin.PowerPoint.Web and OBVATO.Office.AddIn.Outlook.Web, or the ribbon of
    /// OBVATO.Office.Addin alone), asks it for its ribbon and the ribbon for the custom UI of a window kind, hands it the
    /// ribbon UI through the markup's onLoad callback, then calls, by their names in the markup, the label,
    /// visible and enabled callbacks of each control, as Office does (late binding) when it draws the tab.
    /// The host has no window open, so no control has a document as its context.
    /// </summary>
    public static class OfficeHost
    {
        // Office program: the add-in class that its manifest names, the window kind drawn by default.
        private static readonly Dictionary<string, string[]> s_AddIns = new Dictionary<string, string[]>
        {
            { "word", new[] { "OBVATO.Office.AddIn.Word.Web.ThisAddIn", "Microsoft.Word.Document" } },
            { "excel", new[] { "OBVATO.Office.AddIn.Excel.Web.ThisAddIn", "Microsoft.Excel.Workbook" } },
            { "powerpoint", new[] { "OBVATO.Office.Addin.PowerPoint.Web.ThisAddIn", "Microsoft.PowerPoint.Presentation" } },
            { "outlook", new[] { "OBVATO.Office.AddIn.Outlook.Web.ThisAddIn", "Microsoft.Outlook.Explorer" } },
        };

        public static int Run(string[] args)
        {
            string program = args.Length > 0 ? args[0] : "word";
            string ribbonId = args.Length > 1 ? args[1] : null;
            IRibbonExtensibility ribbon;
            if (program == "addin")
            {
                AddinInformations addin = new AddinInformations();
                addin.AddinRibbon = new Ribbon { Context = addin };
                ribbon = addin.AddinRibbon;
                ribbonId = ribbonId ?? "Microsoft.Word.Document";
            }
            else if (s_AddIns.ContainsKey(program))
            {
                // As Office loads an add-in: the class by its name, created with the program's application.
                Type addInType = typeof(Ribbon).Assembly.GetType(s_AddIns[program][0]);
                if (addInType == null)
                {
                    Console.Error.WriteLine("{0} is not in this build of OBVATO.", s_AddIns[program][0]);
                    return 1;
                }
                ConstructorInfo constructor = addInType.GetConstructors()[0];
                object application = new HostObject(constructor.GetParameters()[0].ParameterType, null).GetTransparentProxy();
                object addIn = constructor.Invoke(new[] { application });
                ribbon = (IRibbonExtensibility)addInType.GetMethod("CreateRibbonExtensibilityObject").Invoke(addIn, null);
                ribbonId = ribbonId ?? s_AddIns[program][1];
            }
            else
            {
                Console.Error.WriteLine("usage: OBVATO.Hosts office [word|excel|powerpoint|outlook|addin] [ribbon id]");
                return 2;
            }

            string markup = ribbon.GetCustomUI(ribbonId);
            if (string.IsNullOrEmpty(markup))
            {
                Console.WriteLine("{0}: no tab for this window kind", ribbonId);
                return 0;
            }
            XElement customUI = XElement.Parse(markup);
            Call(ribbon, customUI, "onLoad", new HostRibbonUI());
            Type controlType = ribbon.GetType().GetMethod("GetLabel").GetParameters()[0].ParameterType;
            foreach (XElement control in customUI.Descendants().Where(x => x.Attribute("id") != null))
            {
                string id = (string)control.Attribute("id");
                object host = new HostObject(controlType, id).GetTransparentProxy();
                Console.WriteLine("{0} {1}: label \"{2}\", visible {3}, enabled {4}", control.Name.LocalName, id,
                    Call(ribbon, control, "getLabel", host) ?? (string)control.Attribute("label"),
                    Call(ribbon, control, "getVisible", host) ?? true, Call(ribbon, control, "getEnabled", host) ?? true);
            }
            return 0;
        }

        /// <summary>
        /// Calls the ribbon's method that the control's attribute names; null when the control has none.
        /// </summary>
        private static object Call(object ribbon, XElement control, string attribute, object argument)
        {
            string callback = (string)control.Attribute(attribute);
            return callback == null ? null : ribbon.GetType().GetMethod(callback).Invoke(ribbon, new[] { argument });
        }

        /// <summary>
        /// The ribbon UI that Office hands to the onLoad callback: it redraws the tab when invalidated.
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
        /// An object that Office hands to the add-in, of the add-in's interface type: a control of the ribbon
        /// markup, whose id is its only value (no window as its context), or the application, with nothing
        /// open. These are interfaces that Office implements (the control's is even an embedded interop type,
        /// which no other assembly can name), so the object is a proxy of the type.
        /// </summary>
        private class HostObject : RealProxy
        {
            private readonly string m_Id;

            public HostObject(Type type, string id) : base(type)
            {
                m_Id = id;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                return new ReturnMessage(call.MethodName == "get_Id" ? m_Id : null, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
