/*
 * Maps a JSON benchmark result through Newtonsoft: five double arrays and one long array. The long
 * array is reached only through DiffOpenedFiles, a typed view over fixed positions. That view is
 * created on first read, after a five-slot zeroed array is supplied if the JSON had none. Setters
 * on the view write straight into the same array, so changes appear when the object is serialized
 * again.
 */
using Newtonsoft.Json;

namespace OBVATO.MesuroMaitre.DataContracts
{
    public class BenchmarkResultData
    {
        [JsonIgnore]
        private BenchmarkDiffOpenedFiles m_DiffOpenedFiles;

        [JsonProperty("income")]
        public double[] Income { get; set; }

        [JsonProperty("agemoyen")]
        public double[] Agemoyen { get; set; }

        [JsonProperty("honoraires")]
        public double[] Honoraires { get; set; }

        [JsonProperty("files_values")]
        public double[] FilesValues { get; set; }

        [JsonProperty("recouvrement")]
        public double[] Recouvrement { get; set; }

        /// <summary>
        /// Private, but its JsonProperty attribute makes Newtonsoft read and write it, so the raw
        /// array travels only through JSON and DiffOpenedFiles.
        /// </summary>
        [JsonProperty("diff_opened_files")] private long[] DiffFiles{ get; set; }

        [JsonIgnore]
        public BenchmarkDiffOpenedFiles DiffOpenedFiles
        {
            get
            {
                if (null == m_DiffOpenedFiles)
                {
                    if (null == DiffFiles)
                    {
                        DiffFiles = new long[5];
                    }
                    m_DiffOpenedFiles = new BenchmarkDiffOpenedFiles(DiffFiles);
                }
                return m_DiffOpenedFiles;
            }
        }
    }

    public class BenchmarkDiffOpenedFiles
    {
        /// <summary>
        /// Indexes 0 to 4 back the five properties below; an array shorter than five from JSON
        /// throws IndexOutOfRangeException when a missing slot is accessed.
        /// </summary>
        private long[] m_Data;
        public BenchmarkDiffOpenedFiles(long[] jsonData)
        {
            m_Data = jsonData;
        }

        public long OpenedFiles
        {
            get => m_Data[0];
            set => m_Data[0] = value;
        }

        public long NewlyOpenedFiles
        {
            get => m_Data[1];
            set => m_Data[1] = value;
        }

        public long ClosedFiles
        {
            get => m_Data[2];
            set => m_Data[2] = value;
        }

        public long TotalFiles
        {
            get => m_Data[3];
            set => m_Data[3] = value;
        }

        public long NumberOfLawyer
        {
            get => m_Data[4];
            set => m_Data[4] = value;
        }
    }
}
