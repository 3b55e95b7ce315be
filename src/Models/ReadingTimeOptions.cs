using System.Collections.Generic;
using Dalnonix.ReadingTime.Configuration;

namespace Dalnonix.ReadingTime.Models;

/// <summary>
/// Options for configuring reading time calculation behavior.
/// </summary>
public sealed class ReadingTimeOptions
{
    /// <summary>
    /// Gets or sets the default number of words per minute to use for reading time calculation.
    /// </summary>
    public int WordsPerMinute { get; set; } = 225;

    /// <summary>
    /// Gets or sets whether to include image reading time in the calculation.
    /// </summary>
    public bool IncludeImages { get; set; } = true;

    /// <summary>
    /// Gets or sets the number of seconds to add for each image in the content.
    /// </summary>
    public double ImageSeconds { get; set; } = 12.0;

    /// <summary>
    /// Gets or sets the minimum reading time in minutes. Results below this value will be clamped to this minimum.
    /// </summary>
    public double MinReadingTimeMinutes { get; set; } = 1.0;

    /// <summary>
    /// Gets or sets whether caching is enabled for reading time calculations.
    /// </summary>
    public bool CacheEnabled { get; set; } = true;

    /// <summary>
    /// Gets or sets the cache duration in minutes for cached reading time results.
    /// </summary>
    public int CacheDurationMinutes { get; set; } = 60;

    /// <summary>
    /// Gets or sets the format string for displaying reading time. Use {0} as placeholder for minutes.
    /// </summary>
    public string DisplayFormat { get; set; } = "{0} min read";

    /// <summary>
    /// Gets or sets the rounding strategy to use when calculating reading time.
    /// </summary>
    public ReadingTimeRounding RoundingStrategy { get; set; } = ReadingTimeRounding.RoundUp;

    /// <summary>
    /// Gets or sets culture-specific words per minute overrides.
    /// Key is the culture name (e.g., "en-US", "fr-FR") and value is the words per minute for that culture.
    /// </summary>
    public Dictionary<string, int>? CultureSpecificWpm { get; set; }
}
