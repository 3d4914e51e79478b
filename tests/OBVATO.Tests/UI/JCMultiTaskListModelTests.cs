using OBVATO.Core.UI;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.UI
{
    public class JCMultiTaskListModelTests
    {
        /// <summary>
        /// The task dialog allows Accept once every task is done, also for a list given whole whose
        /// tasks are already done.
        /// </summary>
        [Fact]
        public void AcceptIsAllowedForAnAssignedListOfDoneTasks()
        {
            var model = new JCMultiTaskListModel();
            var task = new JCTaskModel() { TaskName = "Signature", IsCompleted = true };

            model.Tasks = new ObservableItemCollection<JCTaskModel>(new[] { task });

            Assert.True(model.AcceptCommand.CanExecute(null));
        }
    }
}
