/*
 * Stand-in host for the add-on, doing the CMS's part and no more: it registers the in-memory
 * content store as content loader and event source, binds the add-on's options from the
 * "ReadingTime" settings, lets the request choose its UI culture among the configured ones
 * (e.g. ?ui-culture=fr, else "en"), and lets an editor publish a page with
 * PUT /content/{id}?name=... whose body is the page's HTML.
 */
using Dalnonix.ReadingTime.Extensions;
using Dalnonix.ReadingTime.Models;
using EPiServer;
using EPiServer.Core;
using Microsoft.Extensions.Options;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddControllersWithViews();
builder.Services.AddReadingTime(options => builder.Configuration.GetSection("ReadingTime").Bind(options));
builder.Services.AddSingleton<InMemoryContentStore>();
builder.Services.AddSingleton<IContentLoader>(sp => sp.GetRequiredService<InMemoryContentStore>());
builder.Services.AddSingleton<IContentEvents>(sp => sp.GetRequiredService<InMemoryContentStore>());

var app = builder.Build();

// The request picks its culture among the configured ones, else "en".
var cultures = app.Services.GetRequiredService<IOptions<ReadingTimeOptions>>().Value.CultureSpecificWpm?.Keys.ToArray() ?? [];
app.UseRequestLocalization(new RequestLocalizationOptions()
    .AddSupportedCultures(cultures)
    .AddSupportedUICultures(cultures)
    .SetDefaultCulture("en"));

app.UseReadingTime();
app.MapControllers();

app.MapPut("/content/{id:int:min(0)}", async (int id, string name, HttpRequest request, InMemoryContentStore store) =>
{
    using var reader = new StreamReader(request.Body);
    store.Publish(new StandardPage
    {
        Name = name,
        ContentLink = new ContentReference(id),
        MainBody = new XhtmlString(await reader.ReadToEndAsync())
    });
    return Results.NoContent();
});

app.Run();

/// <summary>
/// The site's page type: a name and a rich-text main body.
/// </summary>
public sealed class StandardPage : IContent
{
    public string Name { get; init; } = string.Empty;

    public ContentReference ContentLink { get; init; } = new(0);

    public XhtmlString? MainBody { get; init; }
}

public partial class Program;
