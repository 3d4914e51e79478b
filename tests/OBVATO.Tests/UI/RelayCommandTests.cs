/*
 * Checks that RelayCommand calls its predicate on every CanExecute, so a captured flag changed
 * later takes effect; that Execute hands its parameter to the action; and that a command with no
 * predicate can execute.
 */
using OBVATO.Core.UI;
using Xunit;

namespace OBVATO.Tests.UI
{
    public class RelayCommandTests
    {
        [Fact]
        public void CanExecuteFollowsThePredicateAndExecuteRunsTheAction()
        {
            bool allowed = false;
            object received = null;
            var command = new RelayCommand(x => received = x, x => allowed && x != null);

            Assert.False(command.CanExecute("row"));
            allowed = true;
            Assert.True(command.CanExecute("row"));
            Assert.False(command.CanExecute(null));

            command.Execute("row");
            Assert.Equal("row", received);

            Assert.True(new RelayCommand(x => { }).CanExecute(null));
        }
    }
}
