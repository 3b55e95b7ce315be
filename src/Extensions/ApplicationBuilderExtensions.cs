/*
 * Adds a UseReadingTime step to the application pipeline that only checks its argument and returns
 * the builder unchanged, registering no middleware.
 */
using System;
using Microsoft.AspNetCore.Builder;

namespace Dalnonix.ReadingTime.Extensions;

/// <summary>
/// Extension methods for IApplicationBuilder to configure reading time.
/// </summary>
public static class ApplicationBuilderExtensions
{
    /// <summary>
    /// Enables reading time functionality in the application.
    /// </summary>
    /// <param name="app">The application builder.</param>
    /// <returns>The application builder for chaining.</returns>
    public static IApplicationBuilder UseReadingTime(this IApplicationBuilder app)
    {
        // A null builder throws here rather than failing later in the chain.
        if (app == null)
        {
            throw new ArgumentNullException(nameof(app));
        }

        return app;
    }
}
