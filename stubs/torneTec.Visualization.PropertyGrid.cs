// Stand-in for the host's property grid framework (torneTec.Visualization.PropertyGrid): localized names and the other grid attributes.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace torneTec.Visualization.PropertyGrid
{
    internal static class ResourceLookup
    {
        /// <summary>Looks the key up in the named resource class of the named assembly; the key itself if not found.</summary>
        public static string Find(string resourceKey, string resourceClass, string resourceAssembly)
        {
            try
            {
                string text = new ResourceManager(resourceClass, Assembly.Load(resourceAssembly)).GetString(resourceKey);
                return text ?? resourceKey;
            }
            catch (Exception e) when (e is System.IO.IOException || e is MissingManifestResourceException || e is BadImageFormatException)
            {
                return resourceKey;
            }
        }
    }

    public class LocalizableDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizableDisplayNameAttribute(string resourceKey, string resourceClass, string resourceAssembly)
            : base(ResourceLookup.Find(resourceKey, resourceClass, resourceAssembly))
        {
        }
    }

    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        public LocalizableDescriptionAttribute(string resourceKey, string resourceClass, string resourceAssembly)
            : base(ResourceLookup.Find(resourceKey, resourceClass, resourceAssembly))
        {
        }
    }

    public class LocalizableCategoryAttribute : CategoryAttribute
    {
        public LocalizableCategoryAttribute(string resourceKey, string resourceClass, string resourceAssembly, int sortOrder)
            : base(ResourceLookup.Find(resourceKey, resourceClass, resourceAssembly))
        {
            SortOrder = sortOrder;
        }

        public int SortOrder { get; private set; }
    }

    public class DependencyInvokeBindingAttribute : Attribute
    {
        public DependencyInvokeBindingAttribute(string propertyName, object value)
        {
            PropertyName = propertyName;
            Value = value;
        }

        public string PropertyName { get; private set; }

        public object Value { get; private set; }
    }

    public enum ExpandableStyle { CategoryAndDescriptionText, DescriptionText }

    public class ExpandableStyleAttribute : Attribute
    {
        public ExpandableStyleAttribute(ExpandableStyle style) { Style = style; }

        public ExpandableStyle Style { get; private set; }
    }

    public class SortOrderAttribute : Attribute
    {
        public SortOrderAttribute(int sortOrder) { SortOrder = sortOrder; }

        public int SortOrder { get; private set; }
    }

    public class UnitAttribute : Attribute
    {
        public UnitAttribute(string unit) { Unit = unit; }

        public string Unit { get; private set; }
    }

    public interface IPropertyGridBaseList
    {
        int Count { get; }
        object Item(int index);
        Type ListItemType { get; }
    }

    /// <summary>Tells the host's grid how entries of a collection are added and removed.</summary>
    public abstract class CollectionDescriptor
    {
        protected CollectionDescriptor(object instance)
        {
            Instance = instance;
        }

        public object Instance { get; private set; }

        public abstract bool IsAddingSupported { get; }

        public abstract void Add();

        public abstract bool IsRemovingSupported { get; }

        public abstract void RemoveAt(int index);
    }
}
