/*
 * Routes help requests to a page chosen from the UI. CoreHelpCommand collects ControlUniqueTag
 * values from the focused element and its ancestors; if there are none, it uses the window's own
 * tag or the first tag found below it, and it takes the first tag as the page. It also finds a
 * Context by searching the window for a JCCoreView data context. StaticExecuteHelp then, when the
 * ShowHelpIds flag is set in an ini file beside the context's configuration file, shows the page
 * ID and asks before going on. Finally it hands the page to the ExecuteHelp delegate, and no page
 * is opened unless ExecuteHelp is assigned and the page is non-empty.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace OBVATO.Core.UI
{
    public static class CoreHelpManager
    {
        public delegate void ExecuteHelpFunc(string page, Context context);
        public const string c_IniFileSectionName = "JCHelp";
        public const string c_IniFileKey_ShowHelpIds = "ShowHelpIds";

        private static ICommand m_HelpCommand;

        /// <summary>
        /// When left null, a help request ends after the optional ID dialog.
        /// </summary>
        public static ExecuteHelpFunc ExecuteHelp { get; set; }

        #region Public Functions
        /// <summary>
        /// Created on first access and then shared; its Execute expects the window as the command
        /// parameter.
        /// </summary>
        public static ICommand HelpCommand
        {
            get
            {
                if (m_HelpCommand == null)
                {
                    m_HelpCommand = new CoreHelpCommand();
                }

                return m_HelpCommand;
            }
        }

        /// <summary>
        /// Builds a new command for one fixed page on each call; its CanExecute is always true.
        /// </summary>
        public static ICommand HelpPageCommand(string page, Context context = null)
        {
            return new RelayCommand((x) => { StaticExecuteHelp(page, context); }, (x) => { return true; });
        }

        /// <summary>
        /// With the flag off, a null or empty page does nothing. With the flag on, a non-empty page
        /// shows a yes/no box with the ID and stops unless Yes is chosen, and an empty page shows
        /// an information box and stops.
        /// </summary>
        public static void StaticExecuteHelp(string page, Context context = null)
        {
            if (GetShowHelpIds(context))
            {
                if (!string.IsNullOrEmpty(page))
                {
                    MessageBoxResult showHelpResult = JCMsgBox.ShowYesNo("ID d'aide disponible à cet endroit: " + System.Environment.NewLine + page + System.Environment.NewLine + "Voulez-vous afficher la page d'aide?");
                    if (showHelpResult != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                else
                {
                    JCMsgBox.ShowInfo("Il n'y a aucun ID d'aide à cet endroit.");
                    return;
                }
            }

            if (ExecuteHelp != null && !string.IsNullOrEmpty(page))
            {
                ExecuteHelp(page, context);
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Reads the flag from jcinifile.ini in the directory of context.Configuration.FileName.
        /// Only the exact lowercase value "true" turns it on, so "True" or "1" leave it off. A null
        /// context, a missing directory or a missing file all give false.
        /// </summary>
        private static bool GetShowHelpIds(Context context)
        {
            bool returnValue = false;

            if (context == null)
            {
                return returnValue;
            }

            string iniPath = Path.GetDirectoryName(context.Configuration.FileName);
            if (!string.IsNullOrEmpty(iniPath) && Directory.Exists(iniPath))
            {
                JCIniFile iniFile = new JCIniFile(Path.Combine(iniPath, "jcinifile.ini"));
                if (iniFile.IniFileExists())
                {
                    returnValue = iniFile.ReadValue(c_IniFileSectionName, c_IniFileKey_ShowHelpIds) == "true";
                }
            }
            return returnValue;
        }
        #endregion
    }

    /// <summary>
    /// Window-level help command. Any parameter other than a Window leaves no page and no context.
    /// </summary>
    class CoreHelpCommand : ICommand
    {
        #region ICommand Implementation
        public bool CanExecute(object parameter)
        {
            //In all cases, this ICommand should be able to execute
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            //We can add code here from normal events if necessary,
            //The CommandManager cannot track changes on its own (too volatile)
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            Context context = null;
            System.Collections.Generic.List<string> tags = new System.Collections.Generic.List<string>();
            // In that case tags stays empty and context null, so StaticExecuteHelp(null, null)
            // returns without showing anything.
            if (parameter != null && parameter is Window)
            {
                Window window = (Window)parameter;
                DependencyObject focusedElement = FocusManager.GetFocusedElement(window) as DependencyObject;
                if (focusedElement == null)
                {
                    // With nothing focused, the innermost content of nested ContentControls stands
                    // in for the focused element.
                    focusedElement = GetContent(window.Content as DependencyObject);
                }
                if (focusedElement != null)
                {
                    // The chain runs from the focused element up to the root, so tags end up
                    // nearest first and the chosen page is the tag closest to the focus.
                    System.Collections.Generic.IList<DependencyObject> chain = ControlExtension.GetControlHierarchy(focusedElement);
                    // The chain is used as is when focus is outside any JCMenuWindowControl or
                    // inside its MenuContent. When focus sits in the menu window but outside
                    // MenuContent, the tags come from the displayed content instead.
                    if (!(chain.FirstOrDefault(x => x is JCMenuWindowControl) is JCMenuWindowControl menu) || chain.Contains(menu.MenuContent))
                    {
                        foreach (DependencyObject obj in chain)
                        {
                            string tag = ControlExtension.GetControlUniqueTag(obj);
                            if (!string.IsNullOrEmpty(tag))
                            {
                                tags.Add(tag);
                            }
                        }
                    }
                    else
                    {
                        // Takes the first JCCoreControl in the menu content and unwraps
                        // JCContainerControl and JCTitledContainerControl layers through their
                        // Content, so the tags come from the control inside those wrappers and its
                        // ancestors.
                        DependencyObject visual = menu.MenuContent.GetVisualChild<JCCoreControl>();
                        while (visual is JCContainerControl || visual is JCTitledContainerControl)
                        {
                            visual = (visual as JCCoreControl).Content as DependencyObject;
                            visual = visual?.GetVisualChild<JCCoreControl>();
                        }
                        System.Collections.Generic.IList<DependencyObject> menuChain = ControlExtension.GetControlHierarchy(visual);
                        foreach (DependencyObject obj in menuChain)
                        {
                            string tag = ControlExtension.GetControlUniqueTag(obj);
                            if (!string.IsNullOrEmpty(tag))
                            {
                                tags.Add(tag);
                            }
                        }
                    }
                }
                //There isn't any focused element in the window or the window doesn't have a Tag set
                if (!tags.Any())
                {
                    // The window's own tag is tried first, then the first tag found below it.
                    string windowTag = ControlExtension.GetControlUniqueTag(window);
                    if (!string.IsNullOrEmpty(windowTag))
                    {
                        tags.Add(windowTag);
                    }
                    else
                    {
                        //Start the recursion
                        windowTag = FindFirstUniqueTag(window);
                        if (!string.IsNullOrEmpty(windowTag))
                        {
                            tags.Add(windowTag);
                        }
                    }
                }

                // The Context is searched from the window downward, regardless of where the tag
                // came from.
                context = FindContext(window);
            }

            CoreHelpManager.StaticExecuteHelp(tags.FirstOrDefault(), context);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Follows Content through nested ContentControls and returns the innermost content. A
        /// non-ContentControl is returned unchanged, and content that isn't a DependencyObject
        /// yields null.
        /// </summary>
        private DependencyObject GetContent(DependencyObject ctrl)
        {
            DependencyObject result = ctrl;
            while (ctrl is ContentControl content)
            {
                ctrl = content.Content as DependencyObject;
                result = ctrl;
            }
            return result;
        }

        /// <summary>
        /// Checks all direct children for a tag before descending, then searches each child's
        /// subtree in order; the start element's own tag is not read. Example: if child A is
        /// untagged but has a tagged child, and child B is tagged, B's tag is returned.
        /// </summary>
        private string FindFirstUniqueTag(DependencyObject visual)
        {
            if (visual == null || (!(visual is Visual) && !(visual is Visual3D)))
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(visual);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visual, i);
                string childTag = ControlExtension.GetControlUniqueTag(child);
                if (!string.IsNullOrEmpty(childTag))
                {
                    return childTag;
                }
            }
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visual, i);
                string childTag = FindFirstUniqueTag(child);
                if (!string.IsNullOrEmpty(childTag))
                {
                    return childTag;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search order as FindFirstUniqueTag, matching the first FrameworkElement whose
        /// DataContext is a JCCoreView with a non-null Context.
        /// </summary>
        private Context FindContext(DependencyObject visual)
        {
            if (visual == null || (!(visual is Visual) && !(visual is Visual3D)))
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(visual);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visual, i);
                if (child is FrameworkElement childElement)
                {
                    if (childElement.DataContext != null
                        && childElement.DataContext is JCCoreView coreView
                        && coreView.Context != null)
                    {
                        return coreView.Context;
                    }
                }
            }

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visual, i);
                Context childContext = FindContext(child);
                if (childContext != null)
                {
                    return childContext;
                }
            }
            return null;
        }
        #endregion
    }
}
