using System;
using System.Linq;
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
        [Theory]
        [InlineData("/swagger/v1/swagger.json", "\"openapi\"")]
        [InlineData("/swagger/index.html", "swagger-ui")]
        [InlineData("/hangfire/recurring", "IngestMultipleDataJob")]
        public async Task PagesOpen(string path, string expected) =>
            Assert.Contains(expected, await factory.CreateClient().GetStringAsync(path));

        [Fact]
        public async Task IngestMultipleDataJobStoresTheReadings()
        {
            var repository = factory.Services.GetRequiredService<IndicatorRepository>();
            var appId = new Guid(factory.Services.GetRequiredService<IConfiguration>()["ClientCredentials:ClientId"]);
            RecurringJob.TriggerJob("IngestMultipleDataJob");
            for (var i = 0; i < 100 && repository.Count < 3; i++) await Task.Delay(100);
            Assert.Equal(3, repository.Select(e => e.ObjectId).Distinct().Count());
            Assert.All(repository, e => Assert.Equal(appId, e.AppId));
            Assert.Contains(repository, e => e.MetadataValues.Any(m => m.FieldName == "°C" && m.FieldValues == "26"));
        }
    }
}
