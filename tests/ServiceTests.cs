/*
 * Boots the whole app in process through WebApplicationFactory. One test checks that the Swagger
 * and Hangfire pages answer a loopback client and that the dashboard refuses a remote one. The
 * other triggers the recurring ingest job and inspects the shared repository.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Hangfire;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.IndicatorService.Business;
using GALREVAN.Mussurana.CustomApis;
using Xunit;

namespace GALREVAN.Mussurana.CustomApis.Tests
{
    public class ServiceTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
    {
        /// <summary>
        /// Hangfire's dashboard, when given no authorization options, allows only local requests,
        /// so the remote address gets 401; an empty expected string passes Contains for any body.
        /// </summary>
        [Theory]
        [InlineData("/swagger/v1/swagger.json", "127.0.0.1", 200, "\"openapi\"")]
        [InlineData("/swagger/index.html", "127.0.0.1", 200, "swagger-ui")]
        [InlineData("/hangfire/recurring", "127.0.0.1", 200, "IngestMultipleDataJob")]
        [InlineData("/hangfire/recurring", "203.0.113.5", 401, "")]
        public async Task PagesOpenToLocalClients(string path, string clientIp, int status, string expected)
        {
            // SendAsync builds the HttpContext directly, which is what lets the test set the
            // client's remote IP address.
            var context = await factory.Server.SendAsync(c => { c.Request.Path = path; c.Connection.RemoteIpAddress = IPAddress.Parse(clientIp); });
            Assert.Equal(status, context.Response.StatusCode);
            Assert.Contains(expected, await new StreamReader(context.Response.Body).ReadToEndAsync());
        }

        [Fact]
        public async Task IngestMultipleDataJobStoresTheReadings()
        {
            var repository = factory.Services.GetRequiredService<IndicatorRepository>();
            // new Guid throws if the configured client id is missing or not a valid GUID.
            var appId = new Guid(factory.Services.GetRequiredService<IConfiguration>()["ClientCredentials:ClientId"]);
            RecurringJob.TriggerJob("IngestMultipleDataJob");
            // The job runs on a background Hangfire worker, so this polls up to 100 times at 100
            // ms, about 10 seconds, and stops early once three items are queued; a timeout only
            // shows up in the asserts below.
            for (var i = 0; i < 100 && repository.Count < 3; i++) await Task.Delay(100);
            // Counts distinct ObjectIds rather than queue length, so repeated enqueues of the same
            // three readings still pass.
            Assert.Equal(3, repository.Select(e => e.ObjectId).Distinct().Count());
            Assert.All(repository, e => Assert.Equal(appId, e.AppId));
            Assert.Contains(repository, e => e.MetadataValues.Any(m => m.FieldName == "°C" && m.FieldValues == "26"));
        }
    }
}
