/*
 * Runs the gadget and the registration through the example host, as the CMS would: publish a page,
 * open the gadget URL and read the figures in its HTML.
 */
using System.Reflection;
using Dalnonix.ReadingTime.Controllers;
using Dalnonix.ReadingTime.Extensions;
using Dalnonix.ReadingTime.Models;
using Dalnonix.ReadingTime.Services;
using EPiServer.Shell.Modules;
using EPiServer.Shell.ViewComposition;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Xunit;

namespace Dalnonix.ReadingTime.Tests;

/// <summary>
/// Drives the example host in memory through WebApplicationFactory and checks what the add-on shows
/// and registers, as the CMS would see it. Pages are put into the shared in-memory store with the
/// host's PUT endpoint, and then the gadget URL is fetched over HTTP. The tests then look for the
/// figures in the returned HTML. Every test shares one factory, and so one store, one cache and one
/// host configuration. For that reason each test that publishes uses its own content id (1 or 2),
/// so that no test sees another's page.
/// </summary>
public sealed class GadgetTests : IClassFixture<WebApplicationFactory<Program>>
{
    private const string GadgetUrl = "/dalnonix-readingtime/gadget/index";
    private readonly WebApplicationFactory<Program> _factory;
    private readonly HttpClient _client;

    public GadgetTests(WebApplicationFactory<Program> factory)
    {
        _factory = factory;
        _client = factory.CreateClient();
    }

    [Fact]
    public async Task Gadget_ShowsEstimateOfPublishedContent()
    {
        // 450 words at the default 225 words per minute give 2 minutes, and the three images add
        // the rest. The page expects "3 min read".
        await PublishAsync(1, "Short page", Words(450) + "<img src=\"a.png\"><img src=\"b.png\"><img src=\"c.png\">");

        var html = await _client.GetStringAsync($"{GadgetUrl}?id=1");

        Assert.Contains("Short page", html);
        Assert.Contains("3 min read", html);
        Assert.Contains("Words: 450", html);
        Assert.Contains("Images: 3", html);
        Assert.Contains("Words per minute: 225", html);
    }

    /// <summary>
    /// A missing id, a non-numeric id and an id with no published page all expect a 200 with the
    /// placeholder, not an error. The default rate is still shown.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("?id=abc")]
    [InlineData("?id=999")]
    public async Task Gadget_ShowsPlaceholderWithoutContent(string query)
    {
        var response = await _client.GetAsync(GadgetUrl + query);
        var html = await response.Content.ReadAsStringAsync();

        Assert.Equal(200, (int)response.StatusCode);
        Assert.Contains("No content to estimate.", html);
        Assert.Contains("Words per minute: 225", html);
    }

    [Fact]
    public async Task Gadget_ShowsNewFiguresAfterRepublish()
    {
        await PublishAsync(2, "Short page", Words(100));
        Assert.Contains("Words: 100", await _client.GetStringAsync($"{GadgetUrl}?id=2"));
        // The French request fills a cache entry for a second culture before the republish. Both
        // cultures must then show 1000 words, which shows that publishing evicts every culture's
        // entry.
        Assert.Contains("Words: 100", await _client.GetStringAsync($"{GadgetUrl}?id=2&ui-culture=fr"));

        await PublishAsync(2, "Short page", Words(1000));

        var html = await _client.GetStringAsync($"{GadgetUrl}?id=2");
        Assert.Contains("Words: 1000", html);
        // 1000 / 225 ≈ 4.44 minutes, and the test expects it shown as 5.
        Assert.Contains("5 min read", html);
        html = await _client.GetStringAsync($"{GadgetUrl}?id=2&ui-culture=fr");
        Assert.Contains("Words: 1000", html);
        // The "fr" rate of 200 comes from the host's "ReadingTime" settings.
        Assert.Contains("Words per minute: 200", html);
    }

    [Fact]
    public void AddReadingTime_RegistersOptionsCalculatorCacheAndModule()
    {
        var services = _factory.Services;

        Assert.IsType<ReadingTimeCalculator>(services.GetRequiredService<IReadingTimeCalculator>());
        Assert.Same(services.GetRequiredService<IReadingTimeCalculator>(), services.GetRequiredService<IReadingTimeCalculator>());
        // This value can only come from the "ReadingTime" settings section bound by the host.
        Assert.Equal(180, services.GetRequiredService<IOptions<ReadingTimeOptions>>().Value.CultureSpecificWpm!["de-DE"]);
        Assert.NotNull(services.GetService<IMemoryCache>());
        Assert.Contains(services.GetRequiredService<IOptions<ProtectedModuleOptions>>().Value.Items, m => m.Name == "GarneZo");
        // Both extension methods must reject a null target with ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => ServiceCollectionExtensions.AddReadingTime(null!));
        Assert.Throws<ArgumentNullException>(() => Extensions.ApplicationBuilderExtensions.UseReadingTime(null!));
    }

    [Fact]
    public async Task ComponentUrl_ReachesTheGadget()
    {
        // The URL is read from the controller's attribute, so the test follows whatever URL the
        // shell would open.
        var url = typeof(ReadingTimeComponentController).GetCustomAttribute<IFrameComponentAttribute>()!.Url;

        var response = await _client.GetAsync(url + "?id=abc");

        Assert.Equal(200, (int)response.StatusCode);
        Assert.Contains("No content to estimate.", await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Wraps count copies of "word" in one paragraph. It is internal so that the calculator tests
    /// can reuse it.
    /// </summary>
    internal static string Words(int count) => "<p>" + string.Join(" ", Enumerable.Repeat("word", count)) + "</p>";

    private async Task PublishAsync(int id, string name, string html)
    {
        // The name is URL-escaped because it contains a space. The endpoint answers 204, which
        // passes the success check.
        var response = await _client.PutAsync($"/content/{id}?name={Uri.EscapeDataString(name)}", new StringContent(html));
        response.EnsureSuccessStatusCode();
    }
}
