/*
 * Contract exposing three read-write strings: Question, Anwser and BlocTag.
 */
namespace OBVATO.ValriRio.Fields
{
    public interface IJDFieldQuestion
    {
        string Question { get; set; }
        string Anwser { get; set; }
        string BlocTag { get; set; }
    }
}
