/*
 * Wraps one output activity code model for display. It carries the Context it was built with and a
 * CSR handler that raises a change notification when replaced. The list of input codes is created
 * on first read over the model's InputActivityCodes. If that list is empty at that moment, a first
 * input row is added through the list's add command, so reading InputActivityCodes can add a row
 * to the model.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Business.Model;
using OBVATO.Core.UI.Behaviors;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class OutputActivityCodeCollectionItemView : JCBaseModel
    {

        /// <summary>
        /// Assigned by OutputActivityCodeCollectionView when it creates this wrapper.
        /// </summary>
        ICSRHandler m_CSRHandler;
        Context m_Context;
        OutputActivityCodeCollectionItemModel m_OutputActivityCode;
        InputActivityCodeCollectionView m_InputActivityCodes;

        //==================================================================================================================================================================
        // Constructor, encapsulates an entity to display
        //==================================================================================================================================================================
        public OutputActivityCodeCollectionItemView(OutputActivityCodeCollectionItemModel outputActivityCode, Context context = null)
        {
            m_OutputActivityCode = outputActivityCode;
            // A null context falls back to the current context of the Contexts singleton, read
            // once at construction.
            m_Context = context ?? Singleton<Contexts>.Instance.CurrentContext;

        }

        //==================================================================================================================================================================
        // Context
        //==================================================================================================================================================================
        public Context Context
        {
            get
            {
                return m_Context;
            }
        }

        //==================================================================================================================================================================
        // Model
        //==================================================================================================================================================================
        public OutputActivityCodeCollectionItemModel Model
        {
            get
            {
                return m_OutputActivityCode;
            }
        }

        //==================================================================================================================================================================
        //Get the input collection
        //==================================================================================================================================================================
        public InputActivityCodeCollectionView InputActivityCodes
        {
            get
            {
                if (m_InputActivityCodes == null)
                {
                    // Built once and kept, using this item's Context and no container manager.
                    m_InputActivityCodes = new InputActivityCodeCollectionView(Model.InputActivityCodes, Context);
                    // if there is no input activity yet but one output activity, we add one to simplify the user's life as he would always need at least one
                    if (Model.InputActivityCodes.Count == 0)
                    {
                        // Runs only in this first-time block, so at most one row is added here for
                        // each wrapper.
                        m_InputActivityCodes.AddItemCommand.Execute(null);
                    }
                }
                return m_InputActivityCodes;
            }
        }

        //==================================================================================================================================================================
        // Set the CSR property
        //==================================================================================================================================================================
        public ICSRHandler CSRHandler
        {
            get
            {
                return m_CSRHandler;
            }
            set
            {
                // Only a different handler raises the CSRHandler notification; assigning the same
                // one does nothing.
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged("CSRHandler");

                }
            }
        }







    }
}
