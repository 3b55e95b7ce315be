/*
 * Estimates how long content takes to read by reflecting over the content object's public
 * properties, joining rich-text HTML and longer plain strings into one text, then counting words
 * and img tags and converting both to minutes. CalculateReadingTime wraps CalculateFromText with a
 * memory-cache lookup and store keyed by content reference and culture, while CalculateFromText
 * does the arithmetic: words over a culture-resolved rate, plus per-image seconds, clamped to the
 * minimum, rounded and formatted. The constructor subscribes to publish events so
 * OnContentPublished can evict cached entries for republished content, and Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using EPiServer;
using EPiServer.Core;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Dalnonix.ReadingTime.Configuration;
using Dalnonix.ReadingTime.Models;

namespace Dalnonix.ReadingTime.Services;

/// <summary>
/// Service for calculating reading time for Dalnonix CMS content
/// </summary>
public sealed class ReadingTimeCalculator : IReadingTimeCalculator, IDisposable
{
    /// <summary>
    /// A plain string property is extracted only when longer than this, so a 10-character value is
    /// skipped and an 11-character one is kept.
    /// </summary>
    private const int MinimumPropertyStringLength = 10;
    private readonly ReadingTimeOptions _options;
    private readonly IMemoryCache _cache;
    private readonly IContentEvents _contentEvents;
    /// <summary>
    /// Held around cache writes and evictions; the TryGetValue read in CalculateReadingTime does
    /// not take it.
    /// </summary>
    private readonly object _cacheLock = new();
    /// <summary>
    /// Every culture an entry has been cached for, so a publish can evict those entries too.
    /// </summary>
    private readonly HashSet<CultureInfo> _cachedCultures = new();

    // Pre-compiled regex patterns for better performance
    private static readonly Regex HtmlTagRegex = new(@"<[^>]+>", RegexOptions.Compiled);
    /// <summary>
    /// Requires whitespace after "&lt;img" in any letter case, so "&lt;IMG src=...&gt;" counts
    /// while a bare "&lt;img&gt;" or "&lt;imgx" does not.
    /// </summary>
    private static readonly Regex ImgTagRegex = new(@"<img\s", RegexOptions.Compiled | RegexOptions.IgnoreCase);
    /// <summary>
    /// Collapses any run of spaces, tabs or newlines so the later split on a single space sees one
    /// separator between words.
    /// </summary>
    private static readonly Regex WhitespaceRegex = new(@"\s+", RegexOptions.Compiled);

    /// <summary>
    /// Initializes a new instance of the <see cref="ReadingTimeCalculator"/> class.
    /// </summary>
    /// <param name="options">Configuration options for reading time calculation.</param>
    /// <param name="cache">The memory cache to use for caching reading time results.</param>
    /// <param name="contentEvents">Content events for cache invalidation.</param>
    public ReadingTimeCalculator(
        IOptions<ReadingTimeOptions> options,
        IMemoryCache cache,
        IContentEvents contentEvents)
    {
        // The options value is read once here, and every calculation by this instance uses that
        // same object.
        _options = options?.Value ?? throw new ArgumentNullException(nameof(options));
        _cache = cache ?? throw new ArgumentNullException(nameof(cache));
        _contentEvents = contentEvents ?? throw new ArgumentNullException(nameof(contentEvents));

        // Subscribe to content events for cache invalidation
        _contentEvents.PublishedContent += OnContentPublished;
    }

    /// <summary>
    /// Calculates the reading time for the specified content.
    /// </summary>
    /// <param name="content">The content to calculate reading time for.</param>
    /// <param name="culture">The culture to use for words per minute (optional).</param>
    /// <returns>Reading time result containing minutes and display text.</returns>
    public ReadingTimeResult CalculateReadingTime(IContent content, CultureInfo? culture = null)
    {
        // Null content gets the minimum result, which is not cached.
        if (content == null)
        {
            return CreateMinimumResult(culture);
        }

        // Check cache first
        if (_options.CacheEnabled)
        {
            // Key is built from the content reference and culture name, or "default" when no
            // culture is given, so each culture is cached separately.
            var cacheKey = GetCacheKey(content.ContentLink, culture);
            // A stored null is treated as a miss and recalculated.
            if (_cache.TryGetValue(cacheKey, out ReadingTimeResult? cached) && cached != null)
            {
                return cached;
            }
        }

        // Extract text content
        var text = ExtractTextFromContent(content);

        // Calculate reading time
        var result = CalculateFromText(text, culture);

        // Cache the result
        if (_options.CacheEnabled)
        {
            // Same inputs as the lookup above, so the stored key matches the one checked.
            var cacheKey = GetCacheKey(content.ContentLink, culture);
            // Absolute expiration: with 60 minutes the entry leaves an hour after it is stored
            // however often it is read, unless a publish event evicts it first.
            var cacheOptions = new MemoryCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(_options.CacheDurationMinutes)
            };
            lock (_cacheLock)
            {
                _cache.Set(cacheKey, result, cacheOptions);
                if (culture != null)
                {
                    _cachedCultures.Add(culture);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Calculates the reading time from plain text.
    /// </summary>
    /// <param name="text">The text to calculate reading time for.</param>
    /// <param name="culture">The culture to use for words per minute (optional).</param>
    /// <returns>Reading time result containing minutes and display text.</returns>
    public ReadingTimeResult CalculateFromText(string text, CultureInfo? culture = null)
    {
        // Whitespace-only or null text returns the minimum result with zero words and images.
        if (string.IsNullOrWhiteSpace(text))
        {
            return CreateMinimumResult(culture);
        }

        // Words are counted after tags are stripped, but images are counted on the raw text, so
        // img tags only count when the text still carries HTML such as rich-text markup.
        var wordCount = GetWordCount(text);
        var imageCount = _options.IncludeImages ? GetImageCount(text) : 0;
        var wordsPerMinute = GetWordsPerMinute(culture);

        // Calculate reading time for words
        var wordMinutes = (double)wordCount / wordsPerMinute;

        // Calculate reading time for images
        var imageMinutes = _options.IncludeImages && imageCount > 0
            ? (imageCount * _options.ImageSeconds) / 60.0
            : 0;

        // Total reading time
        var rawMinutes = wordMinutes + imageMinutes;

        // Apply minimum
        if (rawMinutes < _options.MinReadingTimeMinutes)
        {
            // Clamping happens before rounding: 100 words at 225 per minute is about 0.44 minutes,
            // raised to 1.0 with the default minimum, then rounded to 1.
            rawMinutes = _options.MinReadingTimeMinutes;
        }

        // Apply rounding
        var roundedMinutes = ApplyRounding(rawMinutes);

        // Format display text
        var displayText = string.Format(_options.DisplayFormat, roundedMinutes);

        // RawMinutes is the clamped but unrounded value; for example 450 words at 225 per minute
        // give 2.0, plus 3 images at 12 seconds give 0.6, so RawMinutes is 2.6 and RoundUp gives
        // Minutes 3 and "3 min read".
        return new ReadingTimeResult
        {
            Minutes = roundedMinutes,
            RawMinutes = rawMinutes,
            WordCount = wordCount,
            ImageCount = imageCount,
            DisplayText = displayText,
            WordsPerMinute = wordsPerMinute
        };
    }

    /// <summary>
    /// Gets the word count from text content.
    /// </summary>
    /// <param name="text">The text to count words in.</param>
    /// <returns>The number of words in the text.</returns>
    public int GetWordCount(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return 0;
        }

        // Strip HTML tags
        var stripped = HtmlTagRegex.Replace(text, " ");

        // Normalize whitespace
        stripped = WhitespaceRegex.Replace(stripped, " ").Trim();

        // Text made only of tags ends up empty here after stripping and trimming.
        if (string.IsNullOrEmpty(stripped))
        {
            return 0;
        }

        // Split by whitespace and count non-empty entries
        var words = stripped.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Tags become spaces rather than vanishing, so "<p>Hello</p><p>world</p>" counts 2 words
        // instead of merging into one.
        return words.Length;
    }

    /// <summary>
    /// Gets the count of images in HTML content.
    /// </summary>
    /// <param name="htmlContent">The HTML content to count images in.</param>
    /// <returns>The number of images in the HTML content.</returns>
    public int GetImageCount(string htmlContent)
    {
        if (string.IsNullOrWhiteSpace(htmlContent))
        {
            return 0;
        }

        // Counts every match anywhere in the string, not only well-formed elements.
        return ImgTagRegex.Matches(htmlContent).Count;
    }

    /// <summary>
    /// Disposes the calculator and unsubscribes from content events.
    /// </summary>
    public void Dispose()
    {
        // The event source holds a reference to this handler, so unsubscribing lets the instance
        // be released.
        _contentEvents.PublishedContent -= OnContentPublished;
    }

    #region Private Methods

    /// <summary>
    /// Concatenates the text of every public property readable on the runtime type of the content,
    /// including inherited ones.
    /// </summary>
    private string ExtractTextFromContent(IContent content)
    {
        var texts = new List<string>();
        var contentType = content.GetType();

        // Read all public properties of the content
        var properties = contentType.GetProperties();

        foreach (var property in properties)
        {
            try
            {
                // Indexed properties or getters that throw raise here and are skipped by the catch
                // below.
                var value = property.GetValue(content);
                if (value == null)
                {
                    continue;
                }

                // Handle XhtmlString
                if (value is XhtmlString xhtml)
                {
                    // Kept as HTML with tags intact so image counting can find img tags; word
                    // counting strips them afterwards.
                    texts.Add(xhtml.ToHtmlString());
                    continue;
                }

                // Handle string properties (skip short strings)
                if (value is string str && !string.IsNullOrWhiteSpace(str))
                {
                    // Skip short strings (likely not content)
                    if (str.Length > MinimumPropertyStringLength)
                    {
                        // Whitespace-only strings never reach here, whatever their length.
                        texts.Add(str);
                    }
                }
            }
            catch
            {
                // Skip properties that can't be read
                continue;
            }
        }

        // Joined with a space so the last word of one property and the first of the next are not
        // counted as one.
        return string.Join(" ", texts);
    }

    /// <summary>
    /// Resolution order is exact culture name, then two-letter language, then the default; for
    /// "fr-CA" with only "fr" configured as 200, the result is 200.
    /// </summary>
    private int GetWordsPerMinute(CultureInfo? culture)
    {
        if (culture != null && _options.CultureSpecificWpm != null)
        {
            // Try exact culture match first
            if (_options.CultureSpecificWpm.TryGetValue(culture.Name, out var cultureWpm))
            {
                return cultureWpm;
            }

            // Try language-only match (e.g., "en" for "en-US")
            if (_options.CultureSpecificWpm.TryGetValue(culture.TwoLetterISOLanguageName, out var languageWpm))
            {
                return languageWpm;
            }
        }

        return _options.WordsPerMinute;
    }

    /// <summary>
    /// For 2.5 minutes RoundUp gives 3, RoundDown 2 and RoundNearest 3, since AwayFromZero avoids
    /// banker's rounding to 2; an unknown enum value falls back to ceiling.
    /// </summary>
    private int ApplyRounding(double rawMinutes)
    {
        return _options.RoundingStrategy switch
        {
            ReadingTimeRounding.RoundUp => (int)Math.Ceiling(rawMinutes),
            ReadingTimeRounding.RoundDown => (int)Math.Floor(rawMinutes),
            ReadingTimeRounding.RoundNearest => (int)Math.Round(rawMinutes, MidpointRounding.AwayFromZero),
            _ => (int)Math.Ceiling(rawMinutes)
        };
    }

    /// <summary>
    /// Always takes the ceiling of the minimum regardless of RoundingStrategy: a minimum of 0.5
    /// gives Minutes 1 and RawMinutes 0.5.
    /// </summary>
    private ReadingTimeResult CreateMinimumResult(CultureInfo? culture)
    {
        var minMinutes = (int)Math.Ceiling(_options.MinReadingTimeMinutes);
        var displayText = string.Format(_options.DisplayFormat, minMinutes);
        var wordsPerMinute = GetWordsPerMinute(culture);

        return new ReadingTimeResult
        {
            Minutes = minMinutes,
            RawMinutes = _options.MinReadingTimeMinutes,
            WordCount = 0,
            ImageCount = 0,
            DisplayText = displayText,
            WordsPerMinute = wordsPerMinute
        };
    }

    private string GetCacheKey(ContentReference contentLink, CultureInfo? culture)
    {
        var cultureKey = culture?.Name ?? "default";
        // For example a culture named "en-US" gives "ReadingTime_<reference>_en-US", and no
        // culture gives a "_default" suffix.
        return $"ReadingTime_{contentLink}_{cultureKey}";
    }

    private void OnContentPublished(object? sender, ContentEventArgs e)
    {
        // Nothing is evicted when caching is off, matching the fact that nothing was stored.
        if (e?.Content?.ContentLink == null || !_options.CacheEnabled)
        {
            return;
        }

        lock (_cacheLock)
        {
            // Remove cache entries for this content
            var cacheKey = GetCacheKey(e.Content.ContentLink, null);
            // Removes the entry cached with no culture.
            _cache.Remove(cacheKey);

            // Also remove culture-specific entries if they exist
            if (_options.CultureSpecificWpm != null)
            {
                // A key "en" matches entries cached for culture "en", not "en-US"; entries for
                // unlisted cultures are removed below.
                foreach (var cultureName in _options.CultureSpecificWpm.Keys)
                {
                    try
                    {
                        // Unknown culture names make this constructor throw, and the catch skips
                        // that key.
                        var culture = new CultureInfo(cultureName);
                        var cultureCacheKey = GetCacheKey(e.Content.ContentLink, culture);
                        _cache.Remove(cultureCacheKey);
                    }
                    catch
                    {
                        // Ignore invalid culture names
                    }
                }
            }

            // Remove the entries cached for any other culture, such as a region culture
            foreach (var culture in _cachedCultures)
            {
                _cache.Remove(GetCacheKey(e.Content.ContentLink, culture));
            }
        }
    }

    #endregion
}
