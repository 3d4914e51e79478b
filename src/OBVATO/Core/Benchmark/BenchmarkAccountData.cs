using System.Collections.Generic;

namespace OBVATO.Core.Benchmark
{
    /// <summary>
    /// The benchmark account of the firm as the module keeps it in its "BenchmarkAccountData"
    /// setting (JSON): the actors the benchmark is published to, and whether it is active.
    /// </summary>
    public class BenchmarkAccountData
    {
        public List<int> Actors { get; set; } = new List<int>();

        public bool IsActive { get; set; }
    }
}
