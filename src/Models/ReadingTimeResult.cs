namespace Dalnonix.ReadingTime.Models;

/// <summary>
/// Represents the result of a reading time calculation.
/// </summary>
public sealed class ReadingTimeResult
{
    /// <summary>
    /// Gets or sets the calculated reading time in minutes (rounded according to the configured rounding strategy).
    /// </summary>
    public int Minutes { get; set; }

    /// <summary>
    /// Gets or sets the raw reading time in minutes (unrounded, including word and image time).
    /// </summary>
    public double RawMinutes { get; set; }

    /// <summary>
    /// Gets or sets the total word count of the content.
    /// </summary>
    public int WordCount { get; set; }

    /// <summary>
    /// Gets or sets the total image count in the content.
    /// </summary>
    public int ImageCount { get; set; }

    /// <summary>
    /// Gets or sets the formatted display text for the reading time (e.g., "5 min read").
    /// </summary>
    public string DisplayText { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the words per minute value used for this calculation.
    /// </summary>
    public int WordsPerMinute { get; set; }
}
