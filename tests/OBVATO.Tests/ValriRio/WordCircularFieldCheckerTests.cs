using OBVATO.ValriRio.Word;
using Xunit;

namespace OBVATO.Tests.ValriRio
{
    /// <summary>
    /// A bloc met again inside its own merged text is not merged a second time.
    /// </summary>
    public class WordCircularFieldCheckerTests
    {
        [Fact]
        public void BlocInsideItselfIsRefusedUntilItsEnd()
        {
            var checker = new WordCircularFieldChecker();
            checker.MoveTo(10);
            Assert.True(checker.CanMerge("MERGEFIELD BLOC_A"));
            checker.AddField("MERGEFIELD BLOC_A", 10, 60, 40);

            checker.MoveTo(30);
            Assert.False(checker.CanMerge(" MERGEFIELD  bloc_a "));
            Assert.True(checker.CanMerge("MERGEFIELD BLOC_B"));

            // The story grew by 20 inside the bloc: its end moves from 60 to 80.
            checker.MoveBy(20);
            checker.MoveTo(75);
            Assert.False(checker.CanMerge("MERGEFIELD BLOC_A"));

            checker.MoveTo(81);
            Assert.True(checker.CanMerge("MERGEFIELD BLOC_A"));

            checker.AddField("MERGEFIELD BLOC_A", 81, 90, 0);
            checker.Clear();
            checker.MoveTo(85);
            Assert.True(checker.CanMerge("MERGEFIELD BLOC_A"));
        }
    }
}
