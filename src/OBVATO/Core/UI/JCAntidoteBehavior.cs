/*
 * Attached to a text box, it rebuilds the box's context menu with Cut, Copy, Paste, a separator
 * and an Antidote submenu holding three commands. The menu is built only if AntidoteIsInstalled
 * returns true and the box is not read-only when the behavior attaches. Each command calls
 * AntidoteWrapper and sets a flag, and the Unloaded handler reads that flag to decide whether to
 * call InformeAntidoteQueJeMeFerme.
 */
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace OBVATO.Core.UI {
    public class JCAntidoteBehavior : Behavior<TextBoxBase> {
        /// <summary>
        /// Set by any of the three commands and never reset, so after one use every later unload of
        /// this box sends the closing notice.
        /// </summary>
        private bool AntidoteWasCalled = false;

        protected override void OnAttached() {
            base.OnAttached();
            
            // Checked only once, at attach time: a box that is read-only then gets neither the
            // menu nor the Unloaded handler, even if it becomes editable later.
            if (AntidoteWrapper.AntidoteIsInstalled() && !AssociatedObject.IsReadOnly) {
                AssociatedObject.Unloaded += AssociatedObject_Unloaded;
                
                if (AssociatedObject.ContextMenu == null) {
                    AssociatedObject.ContextMenu = new ContextMenu();
                }
                else {
                    // Items that were already in the menu, for example ones declared in XAML, are
                    // discarded rather than kept alongside the new entries.
                    AssociatedObject.ContextMenu.Items.Clear();
                }

                MenuItem mnuCut = new MenuItem() { Command = ApplicationCommands.Cut };
                MenuItem mnuCopy = new MenuItem() { Command = ApplicationCommands.Copy };
                MenuItem mnuPaste = new MenuItem() { Command = ApplicationCommands.Paste };
                MenuItem mnuAntidote = new MenuItem() { Header = "Antidote" };
                MenuItem mnuAntidoteCorrecteur = new MenuItem() { Header = "Correcteur" };
                MenuItem mnuAntidoteDictionnaire = new MenuItem() { Header = "Dictionnaire" };
                MenuItem mnuAntidoteGuide = new MenuItem { Header = "Guide" };

                // The second lambda reads IsReadOnly each time it runs, so a box made read-only
                // after attaching can still report the command as unavailable.
                mnuAntidoteCorrecteur.Command = new RelayCommand(x =>
                {
                    AntidoteWrapper.AppelleAntidoteCorrecteur(AssociatedObject);
                    AntidoteWasCalled = true;
                }, x => { bool condition = !AssociatedObject.IsReadOnly; return condition; });

                mnuAntidoteDictionnaire.Command = new RelayCommand(x =>
                {
                    AntidoteWrapper.AppelleAntidoteDictionnaire(AssociatedObject);
                    AntidoteWasCalled = true;
                }, x => { bool condition = !AssociatedObject.IsReadOnly; return condition; });

                mnuAntidoteGuide.Command = new RelayCommand(x =>
                {
                    AntidoteWrapper.AppelleAntidoteGuide(AssociatedObject);
                    AntidoteWasCalled = true;
                }, x => { bool condition = !AssociatedObject.IsReadOnly; return condition; });

                mnuAntidote.Items.Add(mnuAntidoteCorrecteur);
                mnuAntidote.Items.Add(mnuAntidoteDictionnaire);
                mnuAntidote.Items.Add(mnuAntidoteGuide);

                AssociatedObject.ContextMenu.Items.Add(mnuCut);
                AssociatedObject.ContextMenu.Items.Add(mnuCopy);
                AssociatedObject.ContextMenu.Items.Add(mnuPaste);
                AssociatedObject.ContextMenu.Items.Add(new Separator());
                AssociatedObject.ContextMenu.Items.Add(mnuAntidote);
            }
        }
        
        private void AssociatedObject_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Installation is checked again through reflection before the notice is sent.
            if (AntidoteWasCalled && AntidoteWrapper.AntidoteIsInstalled()) {
                AntidoteWrapper.InformeAntidoteQueJeMeFerme();
            }
        }
    }
}
