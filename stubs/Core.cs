/*
 * Stand-in for the CMS host's core content types: a content item, its reference, rich text and
 * the arguments of a content event, with only the members the add-on and its host call.
 */
using System;
using System.Globalization;

namespace EPiServer.Core;

/// <summary>
/// A content item of the CMS.
/// </summary>
public interface IContent
{
    string Name { get; }

    ContentReference ContentLink { get; }
}

/// <summary>
/// Identifies a content item by its numeric id; equal ids are equal references.
/// </summary>
public sealed record ContentReference(int ID)
{
    /// <summary>
    /// Parses a non-negative numeric id such as "42".
    /// </summary>
    public static bool TryParse(string value, out ContentReference contentLink)
    {
        if (int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var id))
        {
            contentLink = new ContentReference(id);
            return true;
        }

        contentLink = null!;
        return false;
    }

    public override string ToString() => ID.ToString(CultureInfo.InvariantCulture);
}

/// <summary>
/// Rich-text property value holding HTML.
/// </summary>
public sealed class XhtmlString
{
    private readonly string _html;

    public XhtmlString(string html)
    {
        _html = html ?? string.Empty;
    }

    public string ToHtmlString() => _html;
}

/// <summary>
/// Arguments of a content event.
/// </summary>
public sealed class ContentEventArgs : EventArgs
{
    public ContentEventArgs(IContent content)
    {
        Content = content;
    }

    public IContent Content { get; }
}
