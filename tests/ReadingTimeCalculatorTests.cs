/*
 * Runs ReadingTimeCalculator with the stand-in content store as its event source: the content
 * estimate and its cache, the text estimate and its rules, and the counting.
 */
using System.Globalization;
using Dalnonix.ReadingTime.Configuration;
using Dalnonix.ReadingTime.Models;
using Dalnonix.ReadingTime.Services;
using EPiServer;
using EPiServer.Core;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Xunit;

namespace Dalnonix.ReadingTime.Tests;

/// <summary>
/// Builds ReadingTimeCalculator directly, with a fresh memory cache and options where "fr" is 200,
/// "fr-CA" is 190 and "de-DE" is 180 words per minute. The in-memory store serves as its source of
/// publish events. Every page uses content id 7, so within one test the repeated estimates of a
/// page share cache entries until a publish or disabled caching changes that. Publishing through
/// the store raises the event that the calculator hears, so the eviction tests go through the same
/// path as the host.
/// </summary>
public sealed class ReadingTimeCalculatorTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own store and no publish
    /// events reach another test's calculator.
    /// </summary>
    private readonly InMemoryContentStore _store = new();

    [Fact]
    public void CalculateReadingTime_ReadsXhtmlAndLongStringProperties()
    {
        // "Short pages" has 11 characters, so its 2 words count along with the body's 3, for 5.
        // The image is counted from the body.
        var result = Create().CalculateReadingTime(Page("Short pages", "<p>one two three</p><img src=\"a.png\">"));

        Assert.Equal(5, result.WordCount);
        Assert.Equal(1, result.ImageCount);
    }

    [Theory]
    [InlineData("Short page", 3)]
    [InlineData("Short pages", 5)]
    public void CalculateReadingTime_KeepsOnlyStringsLongerThanTenCharacters(string name, int words)
    {
        // "Short page" has exactly 10 characters and is skipped, which gives 3 words. Adding one
        // character gives 5.
        Assert.Equal(words, Create().CalculateReadingTime(Page(name, "<p>one two three</p>")).WordCount);
    }

    [Fact]
    public void CalculateReadingTime_CachesPerContentAndCultureWhileEnabled()
    {
        var calculator = Create();
        calculator.CalculateReadingTime(Page("Short page", "<p>one</p>"), Culture("fr"));

        // The "fr" result is served from the first call's cache entry, so the new body is ignored.
        // The "it" entry does not exist yet and is computed fresh.
        Assert.Equal(1, calculator.CalculateReadingTime(Page("Short page", "<p>one two</p>"), Culture("fr")).WordCount);
        Assert.Equal(2, calculator.CalculateReadingTime(Page("Short page", "<p>one two</p>"), Culture("it")).WordCount);

        var uncached = Create(o => o.CacheEnabled = false);
        uncached.CalculateReadingTime(Page("Short page", "<p>one</p>"));
        // With caching off, each call reads the body again.
        Assert.Equal(2, uncached.CalculateReadingTime(Page("Short page", "<p>one two</p>")).WordCount);
    }

    [Fact]
    public void Publish_EvictsEntriesForEveryCachedCulture()
    {
        var calculator = Create();
        calculator.CalculateReadingTime(Page("Short page", "<p>one</p>"));
        calculator.CalculateReadingTime(Page("Short page", "<p>one</p>"), Culture("fr"));
        calculator.CalculateReadingTime(Page("Short page", "<p>one</p>"), Culture("fr-BE"));

        var republished = Page("Short page", "<p>one two</p>");
        _store.Publish(republished);

        // The three earlier calls cached one entry each for the current culture, "fr" and "fr-BE".
        // All three must reflect the republished body.
        Assert.Equal(2, calculator.CalculateReadingTime(republished).WordCount);
        Assert.Equal(2, calculator.CalculateReadingTime(republished, Culture("fr")).WordCount);
        Assert.Equal(2, calculator.CalculateReadingTime(republished, Culture("fr-BE")).WordCount);
    }

    [Fact]
    public void CalculateFromText_AddsImagesThenRoundsAndFormats()
    {
        var result = Create(o => o.DisplayFormat = "{0} minutes")
            .CalculateFromText(GadgetTests.Words(450) + "<img src=\"a\"><img src=\"b\"><img src=\"c\">");

        Assert.Equal(3, result.Minutes);
        // 450 / 225 = 2.0 minutes, and three images add 0.6, giving 2.6, which is shown as 3.
        Assert.Equal(2.6, result.RawMinutes, 3);
        Assert.Equal("3 minutes", result.DisplayText);
        Assert.Equal(225, result.WordsPerMinute);
    }

    [Theory]
    [InlineData(ReadingTimeRounding.RoundUp, 3)]
    [InlineData(ReadingTimeRounding.RoundDown, 2)]
    [InlineData(ReadingTimeRounding.RoundNearest, 3)]
    public void CalculateFromText_RoundsMidpointByStrategy(ReadingTimeRounding strategy, int minutes)
    {
        // 450 words at the "de-DE" rate of 180 give exactly 2.5, so each strategy's handling of
        // the midpoint is visible.
        var result = Create(o => o.RoundingStrategy = strategy).CalculateFromText(GadgetTests.Words(450), Culture("de-DE"));

        Assert.Equal(2.5, result.RawMinutes, 3);
        Assert.Equal(minutes, result.Minutes);
    }

    [Fact]
    public void CalculateFromText_ClampsToMinimumBeforeRounding()
    {
        var calculator = Create(o => o.MinReadingTimeMinutes = 1.5);

        // 100 / 225 ≈ 0.44 minutes is raised to the 1.5 minimum first, and then rounded to 2.
        var result = calculator.CalculateFromText(GadgetTests.Words(100));
        Assert.Equal(1.5, result.RawMinutes);
        Assert.Equal(2, result.Minutes);
        // Whitespace holds no words, and it still gets the minimum.
        Assert.Equal(2, calculator.CalculateFromText("   ").Minutes);
    }

    [Theory]
    [InlineData(true, 1, 1.2)]
    [InlineData(false, 0, 1.0)]
    public void CalculateFromText_CountsImagesOnlyWhenIncluded(bool includeImages, int images, double rawMinutes)
    {
        // 225 words give 1.0 minute. The single image adds 0.2 only when images are included.
        var result = Create(o => o.IncludeImages = includeImages).CalculateFromText(GadgetTests.Words(225) + "<img src=\"a\">");

        Assert.Equal(images, result.ImageCount);
        Assert.Equal(rawMinutes, result.RawMinutes, 3);
    }

    [Theory]
    [InlineData("fr-CA", 190)]
    [InlineData("fr-FR", 200)]
    [InlineData("it", 225)]
    public void CalculateFromText_ResolvesRateByNameThenLanguageThenDefault(string culture, int wordsPerMinute)
    {
        // "fr-CA" matches by full name. "fr-FR" has no entry and falls back to "fr". "it" has
        // neither, so it gets the default of 225.
        Assert.Equal(wordsPerMinute, Create().CalculateFromText("one two", Culture(culture)).WordsPerMinute);
    }

    [Fact]
    public void Counting_StripsTagsAndFindsImgFollowedByWhitespace()
    {
        var calculator = Create();

        // Tags must split adjacent words, so "Hello" and "world" count as two words.
        Assert.Equal(2, calculator.GetWordCount("<p>Hello</p><p>world</p>"));
        // The match ignores case and needs whitespace after "img". "<img>" and "<imgx>" are not
        // counted, while the tab-separated tag is.
        Assert.Equal(2, calculator.GetImageCount("<IMG src=\"a\"><img><imgx><img\tsrc=\"b\">"));
    }

    private ReadingTimeCalculator Create(Action<ReadingTimeOptions>? configure = null)
    {
        var options = new ReadingTimeOptions
        {
            CultureSpecificWpm = new() { ["fr"] = 200, ["fr-CA"] = 190, ["de-DE"] = 180 }
        };
        configure?.Invoke(options);
        return new ReadingTimeCalculator(Options.Create(options), new MemoryCache(new MemoryCacheOptions()), _store);
    }

    /// <summary>
    /// The fixed id 7 makes every page in a test the same content for the cache.
    /// </summary>
    private static StandardPage Page(string name, string html) =>
        new() { Name = name, ContentLink = new ContentReference(7), MainBody = new XhtmlString(html) };

    private static CultureInfo Culture(string name) => new(name);
}
