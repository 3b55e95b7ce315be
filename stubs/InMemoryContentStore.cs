/*
 * Stand-in for the CMS host's content repository: an in-memory store that loads content by
 * reference and, on publish, stores the content under its ContentLink and raises PublishedContent.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using EPiServer.Core;

namespace EPiServer;

/// <summary>
/// Holds published content in memory.
/// </summary>
public sealed class InMemoryContentStore : IContentLoader, IContentEvents
{
    private readonly ConcurrentDictionary<ContentReference, IContent> _contents = new();

    public event EventHandler<ContentEventArgs>? PublishedContent;

    public bool TryGet<T>(ContentReference contentLink, [MaybeNullWhen(false)] out T content)
        where T : IContent
    {
        if (_contents.TryGetValue(contentLink, out var stored) && stored is T typed)
        {
            content = typed;
            return true;
        }

        content = default;
        return false;
    }

    /// <summary>
    /// Stores the content, replacing any earlier version, then raises PublishedContent.
    /// </summary>
    public void Publish(IContent content)
    {
        ArgumentNullException.ThrowIfNull(content);
        _contents[content.ContentLink] = content;
        PublishedContent?.Invoke(this, new ContentEventArgs(content));
    }
}
