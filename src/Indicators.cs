/*
 * Defines the request shapes for ingesting indicator readings, the stored entity with its metadata
 * values, the service contract that stores entities, and an in-memory repository. The entity
 * mirrors the request fields and adds AppId, which the ingesting service fills in rather than the
 * caller. IndicatorRepository is a concurrent FIFO queue, and it is registered as a singleton, so
 * every resolver shares one queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.IndicatorService.Entities;

namespace GALREVAN.IndicatorService.Apis.Models
{
    public class IngestMultipleDataRequestModel
    {
        public List<IndicatorRequestModel> Data { get; set; }
    }

    public class IndicatorRequestModel
    {
        public string EventType { get; set; }
        public Guid ActorId { get; set; }
        public string ActorName { get; set; }
        public string ModuleName { get; set; }
        public int Action { get; set; }
        public string ObjectType { get; set; }
        public Guid ObjectId { get; set; }
        public string ObjectName { get; set; }
        public List<MetadataValue> MetadataValues { get; set; }
    }
}

namespace GALREVAN.IndicatorService.Entities
{
    public class IndicatorEntity
    {
        /// <summary>
        /// AppId has no counterpart on IndicatorRequestModel; an implementation such as
        /// SmartFarmService overwrites it with the appId argument before storing.
        /// </summary>
        public Guid AppId { get; set; }
        public string EventType { get; set; }
        public Guid ActorId { get; set; }
        public string ActorName { get; set; }
        public string ModuleName { get; set; }
        public int Action { get; set; }
        public string ObjectType { get; set; }
        public Guid ObjectId { get; set; }
        public string ObjectName { get; set; }
        public List<MetadataValue> MetadataValues { get; set; }
    }

    public class MetadataValue
    {
        public string FieldName { get; set; }
        public string FieldDisplayName { get; set; }
        public int FieldType { get; set; }
        public string FieldValues { get; set; }
    }
}

namespace GALREVAN.IndicatorService.Business
{
    public interface IIndicatorService
    {
        /// <summary>
        /// Implementations store the entities in groups of batchSize, tagging each entity with
        /// appId.
        /// </summary>
        Task CreateWithJobAsync(List<IndicatorEntity> entities, int batchSize, Guid appId);
    }

    /// <summary>
    /// Adds no members, so it gives the thread-safe Enqueue and in-order enumeration of
    /// ConcurrentQueue under its own type name, which lets it be resolved by type from the
    /// container.
    /// </summary>
    public class IndicatorRepository : ConcurrentQueue<IndicatorEntity>
    {
    }

    public static class IndicatorServiceExtensions
    {
        /// <summary>
        /// Only the repository is registered; as a singleton, entities queued by the service are
        /// the same instances a test later reads from the container.
        /// </summary>
        public static IServiceCollection RegisterIndicatorServices(this IServiceCollection services, IConfiguration configuration) =>
            services.AddSingleton<IndicatorRepository>();
    }
}
