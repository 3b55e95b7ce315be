/*
 * Stand-in for the CMS host's content API: the interfaces and types the add-on calls to load
 * content and to hear of publishing, with only the members it uses.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using EPiServer.Core;

namespace EPiServer;

/// <summary>
/// Loads content by reference.
/// </summary>
public interface IContentLoader
{
    /// <summary>
    /// Gets the content stored under the reference, or returns false when there is none of type T.
    /// </summary>
    bool TryGet<T>(ContentReference contentLink, [MaybeNullWhen(false)] out T content)
        where T : IContent;
}

/// <summary>
/// Raises events when content changes.
/// </summary>
public interface IContentEvents
{
    /// <summary>
    /// Raised after content has been published.
    /// </summary>
    event EventHandler<ContentEventArgs>? PublishedContent;
}
