// Stand-in for the GALREVAN framework, which is not served: only the members the service calls, each handing on to the served package that does the work.
using System;
using System.Collections.Generic;
using System.IO;
using Hangfire;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;

namespace GALREVAN.Framework.ApiUtils
{
    public static class ApiUtilsExtensions
    {
        public static IConfigurationBuilder CreateDefaultConfigurationBuilder(this IConfigurationBuilder builder, IHostEnvironment env) =>
            builder.SetBasePath(env.ContentRootPath)
                   .AddJsonFile("appsettings.json", true, true)
                   .AddJsonFile($"appsettings.{env.EnvironmentName}.json", true, true);

        public static IConfigurationBuilder CreateDefaultConfigurationBuilder(this IHostEnvironment env) =>
            new ConfigurationBuilder().CreateDefaultConfigurationBuilder(env);

        public static IServiceCollection RegisterApiVersioningComponents(this IServiceCollection services)
        {
            services.AddApiVersioning().AddMvc();
            return services;
        }

        public static IServiceCollection RegisterCommonServiceComponents(this IServiceCollection services, IConfiguration configuration) =>
            services.AddRouting();

        public static IServiceCollection RegisterSwaggerServiceComponents(this IServiceCollection services, IConfiguration configuration, string xmlFileName) =>
            services.AddSwaggerGen(options => options.IncludeXmlComments(Path.Combine(AppContext.BaseDirectory, xmlFileName)));

        public static IApplicationBuilder UseSwaggerConfig(this IApplicationBuilder app, IConfiguration configuration) =>
            app.UseSwagger().UseSwaggerUI();

        public static IApplicationBuilder UseCommonConfig(this IApplicationBuilder app) => app.UseRouting();
    }
}

namespace GALREVAN.Framework.LoggingConfiguration
{
    public static class LoggingConfigurationExtensions
    {
        public static IConfigurationBuilder AddLogging(this IConfigurationBuilder builder) =>
            builder.AddJsonFile("logging.json", true, true);

        public static IApplicationBuilder UseFrameworkLogging(this IApplicationBuilder app, IConfiguration configuration, IHttpContextAccessor contextAccessor) =>
            app.UseHttpLogging();
    }
}

namespace GALREVAN.Framework.Logging.Business
{
    public static class LoggingExtensions
    {
        public static IServiceCollection RegisterLoggingComponents(this IServiceCollection services, IConfiguration configuration) =>
            services.AddHttpLogging(options => { });
    }
}

namespace GALREVAN.Framework.Cache.Integrations
{
    public static class CacheExtensions
    {
        public static IServiceCollection RegisterCacheComponents(this IServiceCollection services, IConfiguration configuration) =>
            services.AddDistributedMemoryCache();
    }
}

namespace GALREVAN.Framework.Hangfire
{
    public static class HangfireExtensions
    {
        public static IServiceCollection RegisterHangfireServerComponents(this IServiceCollection services, IConfiguration configuration) =>
            services.AddHangfire(config => config.UseInMemoryStorage()).AddHangfireServer();

        public static IApplicationBuilder UseNoAuthorizedHangfireDashboard(this IApplicationBuilder app) =>
            app.UseHangfireDashboard("/hangfire");
    }
}

namespace GALREVAN.Framework.Common
{
    public static class AutoMapperUtils
    {
        public static List<TDestination> AutoMap<TSource, TDestination>(List<TSource> source) =>
            JsonConvert.DeserializeObject<List<TDestination>>(JsonConvert.SerializeObject(source));
    }
}
