/*
 * Lets a user move classification definitions between an available list and a selected list for a
 * report parameter, and writes the selected keys back to the model after each move. Both lists are
 * built lazily from the model's AvailableClassificationDefs, split by whether a key is in
 * ClassificationDefIds. They are dropped when a different model is assigned. The converter wraps a
 * model in this view for binding and hands the model back on the return trip.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class ClassificationDefArrayReportParamView : JCBaseModel
    {
        private ClassificationDefArrayReportParamModel m_Model;
        private ObservableCollection<KeyValuePair<int, string>> m_SelectedClassificationDefs;
        private ObservableCollection<KeyValuePair<int, string>> m_AvailableClassificationDefs;
        private ICommand m_RemoveItemCommand;

        public ClassificationDefArrayReportParamView(ClassificationDefArrayReportParamModel model)
        {
            Model = model;
        }

        /// <summary>
        /// Assigning a different model clears both cached lists so that the next read rebuilds them
        /// from it, and the change is announced with no property name.
        /// </summary>
        public ClassificationDefArrayReportParamModel Model
        {
            get => m_Model;
            set
            {
                if (m_Model != value)
                {
                    m_Model = value;
                    m_SelectedClassificationDefs = null;
                    m_AvailableClassificationDefs = null;
                    NotifyPropertyChanged(null);
                }
            }
        }

        /// <summary>
        /// This is null while the model has no available definitions. Otherwise it is built once,
        /// from the definitions whose key is in ClassificationDefIds. For example, available keys
        /// 1, 2 and 3 with ids [2] select only 2, and null ids select nothing.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> SelectedClassificationDefs
        {
            get
            {
                if (m_SelectedClassificationDefs == null && Model.AvailableClassificationDefs != null)
                    m_SelectedClassificationDefs = new ObservableCollection<KeyValuePair<int, string>>(
                        Model.AvailableClassificationDefs.Where(x => Model.ClassificationDefIds != null && Model.ClassificationDefIds.Contains(x.Key))
                    );
            
                return m_SelectedClassificationDefs;
            }
        }

        /// <summary>
        /// This is the complement of SelectedClassificationDefs: keys 1, 2 and 3 with ids [2] leave
        /// 1 and 3, and null ids leave all three.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> AvailableClassificationDefs
        {
            get
            {
                if (m_AvailableClassificationDefs == null && Model.AvailableClassificationDefs != null)
                    m_AvailableClassificationDefs = new ObservableCollection<KeyValuePair<int, string>>(
                        Model.AvailableClassificationDefs.Where(x => Model.ClassificationDefIds == null || !Model.ClassificationDefIds.Contains(x.Key))
                    );

                return m_AvailableClassificationDefs;
            }
        }

        /// <summary>
        /// An item that is already selected is ignored. Otherwise it moves to the selected list,
        /// and ClassificationDefIds is rebuilt from the selected keys in list order.
        /// </summary>
        public void AddItem(KeyValuePair<int, string> item)
        {
            if (!SelectedClassificationDefs.Contains(item))
            {
                SelectedClassificationDefs.Add(item);
                AvailableClassificationDefs.Remove(item);
                Model.ClassificationDefIds = SelectedClassificationDefs.Select(x => x.Key).ToArray();
            }
        }

        /// <summary>
        /// The command is created on first read and then reused, and it passes its parameter to
        /// RemoveItem.
        /// </summary>
        public ICommand RemoveItemCommand
        {
            get
            {
                if (m_RemoveItemCommand == null)
                    m_RemoveItemCommand = new RelayCommand(RemoveItem);

                return m_RemoveItemCommand;
            }
        }

        /// <summary>
        /// Only a boxed KeyValuePair that is currently selected is handled. Contains compares both
        /// key and name. The item is appended back to the available list and the ids are rebuilt as
        /// in AddItem.
        /// </summary>
        private void RemoveItem(object obj)
        {
            if (obj != null && obj is KeyValuePair<int, string>)
            {
                var item = (KeyValuePair<int, string>)obj;
                if (SelectedClassificationDefs.Contains(item))
                {
                    SelectedClassificationDefs.Remove(item);
                    AvailableClassificationDefs.Add(item);
                    Model.ClassificationDefIds = SelectedClassificationDefs.Select(x => x.Key).ToArray();
                }
            }
        }
    }

    public class ClassificationDefArrayReportParamViewConverter : JCBaseConverter
    {
        public ClassificationDefArrayReportParamViewConverter()
        {
        }

        /// <summary>
        /// Anything other than the model yields null. Each call creates a new view with fresh
        /// lists.
        /// </summary>
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is ClassificationDefArrayReportParamModel)
                return new ClassificationDefArrayReportParamView(value as ClassificationDefArrayReportParamModel);
            return null;
        }

        /// <summary>
        /// The wrapped model is returned, and its ClassificationDefIds already hold the user's
        /// moves.
        /// </summary>
        public override object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is ClassificationDefArrayReportParamView)
                return ((ClassificationDefArrayReportParamView)value).Model;
            return null;
        }
    }
}
