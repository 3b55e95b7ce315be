/*
 * Stand-in for the CMS shell's API: the attribute that places a gadget in the editor UI and the
 * options listing protected modules, with only the members the add-on sets.
 */
using System;
using System.Collections.Generic;

namespace EPiServer.Shell.ViewComposition
{
    /// <summary>
    /// Marks a controller as a component that the shell shows in an iframe at Url.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IFrameComponentAttribute : Attribute
    {
        public string Url { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public string Categories { get; set; } = string.Empty;

        public string PlugInAreas { get; set; } = string.Empty;

        public int MinHeight { get; set; }

        public int MaxHeight { get; set; }

        public bool ReloadOnContextChange { get; set; }

        public int SortOrder { get; set; }
    }
}

namespace EPiServer.Shell.Modules
{
    /// <summary>
    /// The protected shell modules the host serves.
    /// </summary>
    public sealed class ProtectedModuleOptions
    {
        public IList<ModuleDetails> Items { get; } = new List<ModuleDetails>();
    }

    /// <summary>
    /// One protected module, named as its area.
    /// </summary>
    public sealed class ModuleDetails
    {
        public string Name { get; set; } = string.Empty;
    }
}
