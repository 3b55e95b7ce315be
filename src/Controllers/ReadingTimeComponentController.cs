/*
 * Serves the editor panel that shows a reading time estimate. The IFrameComponent attribute places
 * it in the CMS UI, and Index parses a content id, loads the content, asks the calculator for an
 * estimate in the current UI culture, and copies the result into a view model for a fixed Razor
 * view. A missing, unparseable, unloadable or failing id yields a placeholder model with
 * HasContent false instead of an error.
 */
using System;
using EPiServer;
using EPiServer.Core;
using Microsoft.AspNetCore.Mvc;
using System.Globalization;
using Dalnonix.ReadingTime.Models;
using Dalnonix.ReadingTime.Services;
using EPiServer.Shell.ViewComposition;

namespace Dalnonix.ReadingTime.Controllers;

/// <summary>
/// The component Url matches the Route on Index, so changing one requires changing the other.
/// </summary>
[Area("GarneZo")]
[IFrameComponent(
    Url = "/dalnonix-readingtime/gadget/index/",
    Title = "Reading Time",
    Description = "Displays estimated reading time for the current content",
    Categories = "content",
    PlugInAreas = "/episerver/cms/assets",
    MinHeight = 200,
    MaxHeight = 400,
    ReloadOnContextChange = true,
    SortOrder = 100)]
public sealed class ReadingTimeComponentController : Controller
{
    private readonly IReadingTimeCalculator _calculator;
    private readonly IContentLoader _contentLoader;

    public ReadingTimeComponentController(IReadingTimeCalculator calculator, IContentLoader contentLoader)
    {
        _calculator = calculator ?? throw new ArgumentNullException(nameof(calculator));
        _contentLoader = contentLoader ?? throw new ArgumentNullException(nameof(contentLoader));
    }

    [HttpGet]
    [Route("~/dalnonix-readingtime/gadget/index")]
    public IActionResult Index(string id)
    {
        // Placeholder values shown when no content is analyzed; 225 is fixed here and does not
        // follow a configured default rate.
        var vm = new ReadingTimeViewModel
        {
            HasContent = false,
            WordsPerMinute = 225
        };

        // Ids that are empty or not a content reference skip loading and keep the placeholder.
        if (!string.IsNullOrWhiteSpace(id) && ContentReference.TryParse(id, out var contentLink))
        {
            // Exceptions from loading or calculating are swallowed so the panel still renders the
            // placeholder.
            try
            {
                if (_contentLoader.TryGet<IContent>(contentLink, out var content))
                {
                    // The request's UI culture selects the words-per-minute rate and forms part of
                    // the calculator's cache key.
                    var culture = CultureInfo.CurrentUICulture;
                    var result = _calculator.CalculateReadingTime(content, culture);

                    vm.HasContent = true;
                    vm.ContentName = content.Name;
                    vm.Minutes = result.Minutes;
                    vm.RawMinutes = result.RawMinutes;
                    vm.WordCount = result.WordCount;
                    vm.ImageCount = result.ImageCount;
                    vm.DisplayText = result.DisplayText;
                    vm.WordsPerMinute = result.WordsPerMinute;
                }
            }
            catch
            {
                // Ignore errors for gadget usage (return placeholder values)
            }
        }

        // Explicitly return the component view to match controller name ReadingTimeComponent.Index => ReadingTimeComponent/Index.cshtml
        return View("~/Areas/GarneZo/Views/ReadingTimeComponent/Index.cshtml", vm);
    }
}
