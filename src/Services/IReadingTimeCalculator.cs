using System.Globalization;
using EPiServer.Core;
using Dalnonix.ReadingTime.Models;

namespace Dalnonix.ReadingTime.Services;

/// <summary>
/// Interface for calculating reading time for content
/// </summary>
public interface IReadingTimeCalculator
{
    /// <summary>
    /// Calculates the reading time for the specified content.
    /// </summary>
    /// <param name="content">The content to calculate reading time for.</param>
    /// <param name="culture">The culture to use for words per minute (optional).</param>
    /// <returns>Reading time result containing minutes and display text.</returns>
    ReadingTimeResult CalculateReadingTime(IContent content, CultureInfo? culture = null);

    /// <summary>
    /// Calculates the reading time from plain text.
    /// </summary>
    /// <param name="text">The text to calculate reading time for.</param>
    /// <param name="culture">The culture to use for words per minute (optional).</param>
    /// <returns>Reading time result containing minutes and display text.</returns>
    ReadingTimeResult CalculateFromText(string text, CultureInfo? culture = null);

    /// <summary>
    /// Gets the word count from text content.
    /// </summary>
    /// <param name="text">The text to count words in.</param>
    /// <returns>The number of words in the text.</returns>
    int GetWordCount(string text);

    /// <summary>
    /// Gets the count of images in HTML content.
    /// </summary>
    /// <param name="htmlContent">The HTML content to count images in.</param>
    /// <returns>The number of images in the HTML content.</returns>
    int GetImageCount(string htmlContent);
}
