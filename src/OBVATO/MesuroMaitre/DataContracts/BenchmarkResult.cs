/*
 * Pairs a computed benchmark data set with a timestamp.
 */
using System;

namespace OBVATO.MesuroMaitre.DataContracts
{
    public class BenchmarkResult
    {
        public DateTime Time { get; set; }
        public BenchmarkResultData Data { get; set; }
    }
}
