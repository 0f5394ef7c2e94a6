/*
 * Implements the indicator contract by walking the entities in chunks of batchSize, stamping each
 * entity with the app id, queuing it in the shared repository, and logging one line per chunk. No
 * work is awaited, so the returned task is already complete when the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GALREVAN.IndicatorService.Business;
using GALREVAN.IndicatorService.Entities;

namespace GALREVAN.SFarmService.Business
{
    public class SmartFarmService(IndicatorRepository repository, ILogger<SmartFarmService> logger) : IIndicatorService
    {
        public Task CreateWithJobAsync(List<IndicatorEntity> entities, int batchSize, Guid appId)
        {
            // Chunk throws ArgumentOutOfRangeException when batchSize is below 1, and its last
            // chunk may be short: 5 entities with batchSize 2 give chunks of 2, 2 and 1, and so
            // three log lines.
            foreach (var batch in entities.Chunk(batchSize))
            {
                foreach (var entity in batch)
                {
                    // Mutates the caller's objects in place rather than copying them.
                    entity.AppId = appId;
                    repository.Enqueue(entity);
                }
                logger.LogInformation("Created {Count} indicators for app {AppId}", batch.Length, appId);
            }
            return Task.CompletedTask;
        }
    }
}

namespace GALREVAN.Mussurana.Business
{
    public static class SmartConnectExtensions
    {
        public static IServiceCollection RegisterSmartConnectServices(this IServiceCollection services, IConfiguration configuration) => services;
    }
}
