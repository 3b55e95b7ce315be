namespace Dalnonix.ReadingTime.Models;

/// <summary>
/// View model used by the ReadingTime component view.
/// </summary>
public sealed class ReadingTimeViewModel
{
    /// <summary>
    /// Gets or sets the calculated reading time in minutes (rounded).
    /// </summary>
    public int Minutes { get; set; }

    /// <summary>
    /// Gets or sets the raw reading time in minutes (unrounded).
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
    /// Gets or sets whether the content was found and analyzed (false if placeholder).
    /// </summary>
    public bool HasContent { get; set; }

    /// <summary>
    /// Gets or sets the formatted display text for the reading time (e.g., "5 min read").
    /// </summary>
    public string DisplayText { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the words per minute value used for calculation.
    /// </summary>
    public int WordsPerMinute { get; set; }

    /// <summary>
    /// Gets or sets the name of the content item.
    /// </summary>
    public string ContentName { get; set; } = string.Empty;
}
