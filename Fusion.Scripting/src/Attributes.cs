/*
 * Marker attributes that tag script entry methods by kind, plus EntryNameAttribute, which gives a
 * tagged method a display name, optionally per culture. ScriptManager maps each essEntryPoint kind
 * to one of these marker types and then searches assemblies for methods carrying it.
 */
using System;

namespace Fusion.Scripting
{
    public class ClosingRoomAttribute : Attribute
    {
    }

    public class DuplicateRoomAttribute : Attribute
    {
    }

    /// <summary>
    /// AllowMultiple lets one method carry a culture-neutral name and several culture-specific
    /// names side by side.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EntryNameAttribute : Attribute
    {
        private string fCulture;
        private string fName;

        public EntryNameAttribute(string culture, string name)
        {
            fCulture = culture;
            fName = name;
        }

        /// <summary>
        /// A null culture marks the fallback name, used when no attribute matches the requested
        /// culture.
        /// </summary>
        public EntryNameAttribute(string name)
        {
            fCulture = null;
            fName = name;
        }

        public string Culture
        {
            get { return fCulture; }
        }

        public string Name
        {
            get { return fName; }
        }
    }

    public class GenerateOrderAttribute : Attribute
    {
    }

    public class InfobarAttribute : Attribute
    {
    }

    public class MainAttribute : Attribute
    {
    }

    public class ModifierAttribute : Attribute
    {
    }

    public class OpenCreateRoomAttribute : Attribute
    {
    }

    public class ReportSectionAttribute : Attribute
    {
    }

    /// <summary>
    /// Being internal, only code in this assembly can apply it, yet it is still looked up for
    /// essReportBackgroundSafe.
    /// </summary>
    internal class ReportBackgroundSafeAttribute : Attribute
    {
    }
}
