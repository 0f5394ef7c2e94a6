/*
 * Registers the API's services and request pipeline, then schedules a recurring background job.
 * The constructor builds its own configuration, which ConfigureServices and the middleware setup
 * read. Configure also receives the host configuration, which supplies the client id for the job.
 * At the end of Configure, a fixed JSON batch is parsed, mapped to indicator entities and handed
 * to Hangfire, which calls the indicator service with it every minute.
 */
using Hangfire;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using GALREVAN.Framework.ApiUtils;
using GALREVAN.Framework.Cache.Integrations;
using GALREVAN.Framework.Hangfire;
using GALREVAN.Framework.LoggingConfiguration;
using GALREVAN.Framework.Logging.Business;
using GALREVAN.Mussurana.Business;
using GALREVAN.IndicatorService.Business;
using GALREVAN.IndicatorService.Apis.Models;
using System;
using GALREVAN.Framework.Common;
using GALREVAN.IndicatorService.Entities;
using GALREVAN.SFarmService.Business;
using System.Reflection;

namespace GALREVAN.Mussurana.CustomApis
{
    public class Startup
    {
        public Startup(IWebHostEnvironment env)
        {
            var builder = env.CreateDefaultConfigurationBuilder()
                             .AddLogging()
                             .AddEnvironmentVariables();
            // User secrets are added last and only in Development, so locally they override
            // same-named keys from the other sources.
            if (env.IsDevelopment())
            {
                builder.AddUserSecrets<Startup>();
            }
            Configuration = builder.Build();
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers();
            services.AddHttpContextAccessor();

            // Configure Api Versioning
            services.RegisterApiVersioningComponents();

            // Configure Common Service Components
            services.RegisterCommonServiceComponents(this.Configuration);

            // Configure Api Documents
            services.RegisterSwaggerServiceComponents(this.Configuration, Assembly.GetExecutingAssembly().GetName().Name + ".xml");

            //Configure Logging
            services.RegisterLoggingComponents(this.Configuration);

            // Configure Cache Store Components
            services.RegisterCacheComponents(this.Configuration);

            // Configure HangFire
            services.RegisterHangfireServerComponents(this.Configuration);

            // Configure DI
            services.RegisterSmartConnectServices(this.Configuration);
            services.RegisterIndicatorServices(this.Configuration);
            // If RegisterIndicatorServices also registers IIndicatorService, this later
            // registration wins when a single instance is resolved, so SmartFarmService is what
            // Configure and the job receive.
            services.AddScoped<IIndicatorService, SmartFarmService>();
        }

        /// <summary>
        /// Called once at startup after ConfigureServices; its extra parameters are resolved from
        /// the built container.
        /// </summary>
        public void Configure(IConfiguration configuration, IApplicationBuilder app, 
            IWebHostEnvironment env, IHttpContextAccessor contextAccessor, IIndicatorService indicatorService)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            app.UseSwaggerConfig(this.Configuration);
            app.UseFrameworkLogging(this.Configuration, contextAccessor);
            app.UseNoAuthorizedHangfireDashboard();
            app.UseStaticFiles();
            app.UseCommonConfig();

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
            });
            // Runs after the pipeline is set up, so the job registration is repeated on every
            // application start.
            RunCronJobIngestMultipleData(configuration, indicatorService);
        }

        private void RunCronJobIngestMultipleData(IConfiguration configuration, IIndicatorService indicatorService)
        {
            // The Guid constructor throws if the ClientId key is absent or is not a valid GUID,
            // which stops startup.
            var appId = new Guid(configuration.GetSection("ClientCredentials:ClientId").Value);
            // A fixed batch of three device-serial records with their measurement values; Json.NET
            // ignores properties that do not match the model by default.
            var requestModelString = "{\"Data\":[{\"eventType\":\"\",\"actorId\":\"00000000-0000-0000-0000-000000000000\",\"actorName\":\"\",\"moduleName\":\"\",\"action\":13,\"objectType\":\"device-serial\",\"objectId\":\"a5f5b075-6aae-0d08-0291-cd2375e2f464\",\"objectName\":\"Thiết bị đo nhiệt độ và độ ẩm DOL114 trong khu vực đẻ\",\"metadataValues\":[{\"fieldName\":\"°C\",\"fieldDisplayName\":\"Nhiệt độ\",\"fieldType\":0,\"fieldValues\":\"26\"},{\"fieldName\":\"RH\",\"fieldDisplayName\":\"Độ ẩm\",\"fieldType\":0,\"fieldValues\":\"60\"}]},{\"eventType\":\"\",\"actorId\":\"00000000-0000-0000-0000-000000000000\",\"actorName\":\"\",\"moduleName\":\"\",\"action\":13,\"objectType\":\"device-serial\",\"objectId\":\"501e5665-36f3-d48a-d9dc-a872d1a31cd4\",\"objectName\":\"Thiết bị đo mực nước trong khu vực đẻ\",\"metadataValues\":[{\"fieldName\":\"mm\",\"fieldDisplayName\":\"Mực nước\",\"fieldType\":0,\"fieldValues\":\"27\"}]},{\"eventType\":\"\",\"actorId\":\"00000000-0000-0000-0000-000000000000\",\"actorName\":\"\",\"moduleName\":\"\",\"action\":13,\"objectType\":\"device-serial\",\"objectId\":\"766bd385-5ac0-2c49-1fc9-163853f961d0\",\"objectName\":\"Máy đo tốc độ gió và ánh sáng Lutron LM\",\"metadataValues\":[{\"fieldName\":\"m/s\",\"fieldDisplayName\":\"Mức gió\",\"fieldType\":0,\"fieldValues\":\"2\"}]}]}";
            var requestModel = JsonConvert.DeserializeObject<IngestMultipleDataRequestModel>(requestModelString);
            // Mapping happens once here, so every job run sends the same entity list.
            var entities = AutoMapperUtils.AutoMap<IndicatorRequestModel, IndicatorEntity>(requestModel.Data);
            // AddOrUpdate replaces the schedule stored under this id instead of adding another on
            // each restart. Hangfire serializes the arguments with the job, and the service is
            // resolved when the job runs.
            RecurringJob.AddOrUpdate(
                "IngestMultipleDataJob", 
                () => indicatorService.CreateWithJobAsync(entities, 10, appId), 
                Cron.Minutely
            );
        }
    }
}
