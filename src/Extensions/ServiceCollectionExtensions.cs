/*
 * Registers the reading time feature with dependency injection: options, a singleton calculator,
 * the memory cache it needs and a protected shell module entry. Being a singleton, the calculator
 * subscribes to publish events once and is disposed with the container. Its constructor also needs
 * IContentEvents, which this method does not register.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using EPiServer.Shell.Modules;
using Dalnonix.ReadingTime.Models;
using Dalnonix.ReadingTime.Services;

namespace Dalnonix.ReadingTime.Extensions;

/// <summary>
/// Extension methods for IServiceCollection to register reading time services.
/// </summary>
public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Adds reading time services to the service collection.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <param name="configureOptions">Optional action to configure reading time options.</param>
    /// <returns>The service collection for chaining.</returns>
    public static IServiceCollection AddReadingTime(
        this IServiceCollection services,
        Action<ReadingTimeOptions>? configureOptions = null)
    {
        if (services == null)
        {
            throw new ArgumentNullException(nameof(services));
        }

        // Either branch registers options, so IOptions of ReadingTimeOptions resolves; with the
        // empty action the property defaults apply.
        if (configureOptions != null)
        {
            services.Configure(configureOptions);
        }
        else
        {
            // Apply default configuration
            services.Configure<ReadingTimeOptions>(options => { });
        }

        // Register the reading time calculator as a singleton
        services.AddSingleton<IReadingTimeCalculator, ReadingTimeCalculator>();

        // Ensure memory cache is available
        services.AddMemoryCache();

        // Register protected module to ensure module static files are served
        services.Configure<ProtectedModuleOptions>(options =>
        {
            // The module name is the same as the controller's Area name.
            options.Items.Add(new ModuleDetails { Name = "GarneZo" });
        });

        return services;
    }
}
