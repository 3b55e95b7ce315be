namespace Dalnonix.ReadingTime.Configuration;

/// <summary>
/// Options for rounding reading time results.
/// </summary>
public enum ReadingTimeRounding
{
    /// <summary>
    /// Round up to the nearest minute (ceiling).
    /// </summary>
    RoundUp,

    /// <summary>
    /// Round down to the nearest minute (floor).
    /// </summary>
    RoundDown,

    /// <summary>
    /// Round to the nearest minute (standard rounding).
    /// </summary>
    RoundNearest
}
