/*
 * Holds the cluster health report that OpenSearchWrapper.GetHealthAsync reads from the
 * _cluster/health endpoint. Newtonsoft.Json fills each property from the snake_case key named in
 * its JsonProperty attribute. A key absent from the response leaves the property at its default,
 * false or zero. When the health call fails, the wrapper returns an instance with only Status set
 * to "red".
 */
using Newtonsoft.Json;

namespace OBVATO.OpenSearchWrapper
{
    public class HealthResult
    {
        [JsonProperty("cluster_name")] public string ClusterName { get; set; }

        [JsonProperty("status")] public string Status { get; set; }

        [JsonProperty("timed_out")] public bool TimedOut { get; set; }

        [JsonProperty("number_of_nodes")] public long NumberOfNodes { get; set; }

        [JsonProperty("number_of_data_nodes")]
        public long NumberOfDataNodes { get; set; }

        /// <summary>
        /// Both this flag and the next are mapped, so a response that carries only one of the two
        /// keys still fills it while the other stays false.
        /// </summary>
        [JsonProperty("discovered_master")] public bool DiscoveredMaster { get; set; }

        [JsonProperty("discovered_cluster_manager")]
        public bool DiscoveredClusterManager { get; set; }

        [JsonProperty("active_primary_shards")]
        public long ActivePrimaryShards { get; set; }

        [JsonProperty("active_shards")] public long ActiveShards { get; set; }

        [JsonProperty("relocating_shards")] public long RelocatingShards { get; set; }

        [JsonProperty("initializing_shards")]
        public long InitializingShards { get; set; }

        [JsonProperty("unassigned_shards")] public long UnassignedShards { get; set; }

        [JsonProperty("delayed_unassigned_shards")]
        public long DelayedUnassignedShards { get; set; }

        [JsonProperty("number_of_pending_tasks")]
        public long NumberOfPendingTasks { get; set; }

        [JsonProperty("number_of_in_flight_fetch")]
        public long NumberOfInFlightFetch { get; set; }

        [JsonProperty("task_max_waiting_in_queue_millis")]
        public long TaskMaxWaitingInQueueMillis { get; set; }

        [JsonProperty("active_shards_percent_as_number")]
        public long ActiveShardsPercentAsNumber { get; set; }
    }
}
