/*
 * Starts the web host with the default host settings, adds a configuration chain built from the
 * hosting environment with logging and environment-variable sources, and hands service and
 * pipeline setup to Startup; Main blocks until the host shuts down.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using GALREVAN.Framework.ApiUtils;
using GALREVAN.Framework.LoggingConfiguration;

namespace GALREVAN.Mussurana.CustomApis
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureAppConfiguration((hostingContext, config) =>
                {
                    var env = hostingContext.HostingEnvironment;
                    // Sources added later override earlier ones for the same key, so environment
                    // variables take precedence over the default and logging settings.
                    config.CreateDefaultConfigurationBuilder(env)
                          .AddLogging()
                          .AddEnvironmentVariables();
                })
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>();
                });
    }
}
