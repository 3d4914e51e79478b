/*
 * Status of a named job, with its key and state. T must be a reference type, so Result can be
 * null; Error holds text.
 */
namespace AlvoBex.Client
{
    public class AsyncJobViewModel<T> where T : class
    {
        public string JobName { get; set; }
        public string JobKey { get; set; }
        public AsyncJobState JobState { get; set; }
        public T Result { get; set; }
        public string Error { get; set; }    
        public int JobDefId { get; set; }
    }
}
