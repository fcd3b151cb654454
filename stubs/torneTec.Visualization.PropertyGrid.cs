// Stand-in for the host's property grid framework (torneTec.Visualization.PropertyGrid): localized names, the other grid attributes and the display of list entries.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;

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

    /// <summary>
    /// Shows list entries in a property grid, as the host does once it has loaded an extension: a type
    /// that implements IPropertyGridBaseList, and a list type whose CollectionDescriptor the extension
    /// holds, expand into their items; such a list's "..." editor adds and removes entries through
    /// its descriptor.
    /// </summary>
    public static class PropertyGridLists
    {
        /// <summary>Registers the lists of the extension's assembly with the TypeDescriptor.</summary>
        public static void Register(Assembly extensionAssembly)
        {
            foreach (Type type in extensionAssembly.GetTypes())
            {
                if (typeof(IPropertyGridBaseList).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    TypeDescriptor.AddProvider(new ListDescriptionProvider(type, null), type);
                }
                else if (typeof(CollectionDescriptor).IsAssignableFrom(type) && type.Name.EndsWith("Descriptor", StringComparison.Ordinal))
                {
                    Type listType = extensionAssembly.GetType(type.FullName.Substring(0, type.FullName.Length - "Descriptor".Length));
                    if (listType != null && typeof(IList).IsAssignableFrom(listType))
                    {
                        TypeDescriptor.AddProvider(new ListDescriptionProvider(listType, type), listType);
                    }
                }
            }
        }

        private static int Count(object list)
        {
            IPropertyGridBaseList gridList = list as IPropertyGridBaseList;
            return gridList != null ? gridList.Count : ((IList)list).Count;
        }

        private static object Item(object list, int index)
        {
            IPropertyGridBaseList gridList = list as IPropertyGridBaseList;
            return gridList != null ? gridList.Item(index) : ((IList)list)[index];
        }

        private class ListDescriptionProvider : TypeDescriptionProvider
        {
            private readonly Type descriptorType;

            public ListDescriptionProvider(Type listType, Type descriptorType)
                : base(TypeDescriptor.GetProvider(listType))
            {
                this.descriptorType = descriptorType;
            }

            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
            {
                return new ListTypeDescriptor(base.GetTypeDescriptor(objectType, instance), instance, descriptorType);
            }
        }

        /// <summary>Gives a list's items as its properties, and its descriptor's editor.</summary>
        private class ListTypeDescriptor : CustomTypeDescriptor
        {
            private readonly object list;
            private readonly Type descriptorType;

            public ListTypeDescriptor(ICustomTypeDescriptor parent, object list, Type descriptorType)
                : base(parent)
            {
                this.list = list;
                this.descriptorType = descriptorType;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                if (list == null)
                {
                    return base.GetProperties(attributes);
                }
                PropertyDescriptor[] items = new PropertyDescriptor[Count(list)];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = new ItemPropertyDescriptor(list.GetType(), i, Item(list, i).GetType());
                }
                return new PropertyDescriptorCollection(items);
            }

            public override TypeConverter GetConverter()
            {
                return new ListConverter();
            }

            public override object GetEditor(Type editorBaseType)
            {
                if (descriptorType != null && editorBaseType == typeof(UITypeEditor))
                {
                    return new CollectionDescriptorEditor(descriptorType);
                }
                return base.GetEditor(editorBaseType);
            }
        }

        /// <summary>Shows a list as "(Collection)" that expands into its items.</summary>
        private class ListConverter : CollectionConverter
        {
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                return TypeDescriptor.GetProperties(value, attributes);
            }
        }

        /// <summary>One entry of a list, "[index]", that expands into the item's properties.</summary>
        private class ItemPropertyDescriptor : PropertyDescriptor
        {
            private readonly Type listType;
            private readonly int index;
            private readonly Type itemType;

            public ItemPropertyDescriptor(Type listType, int index, Type itemType)
                : base("[" + index + "]", null)
            {
                this.listType = listType;
                this.index = index;
                this.itemType = itemType;
            }

            public override Type ComponentType { get { return listType; } }

            public override bool IsReadOnly { get { return true; } }

            public override Type PropertyType { get { return itemType; } }

            public override TypeConverter Converter { get { return new ExpandableObjectConverter(); } }

            public override object GetValue(object component) { return Item(component, index); }

            public override void SetValue(object component, object value) { throw new NotSupportedException(); }

            public override bool CanResetValue(object component) { return false; }

            public override void ResetValue(object component) { }

            public override bool ShouldSerializeValue(object component) { return false; }
        }

        /// <summary>The list's "..." editor: Add and Remove (of the chosen entry) through the list's CollectionDescriptor.</summary>
        private class CollectionDescriptorEditor : UITypeEditor
        {
            private readonly Type descriptorType;

            public CollectionDescriptorEditor(Type descriptorType)
            {
                this.descriptorType = descriptorType;
            }

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                IWindowsFormsEditorService service = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                if (value == null || service == null)
                {
                    return value;
                }
                CollectionDescriptor descriptor = (CollectionDescriptor)Activator.CreateInstance(descriptorType, value);
                using (Form form = new Form())
                {
                    ListBox entries = new ListBox { Dock = DockStyle.Fill };
                    Button add = new Button { Text = "Add", Enabled = descriptor.IsAddingSupported };
                    Button remove = new Button { Text = "Remove" };
                    Button close = new Button { Text = "Close", DialogResult = DialogResult.OK };
                    FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
                    buttons.Controls.AddRange(new Control[] { add, remove, close });
                    Action fill = () =>
                    {
                        entries.Items.Clear();
                        for (int i = 0; i < Count(value); i++)
                        {
                            entries.Items.Add(EntryText(i, Item(value, i)));
                        }
                        remove.Enabled = false;
                    };
                    entries.SelectedIndexChanged += (sender, e) => remove.Enabled = descriptor.IsRemovingSupported && entries.SelectedIndex >= 0;
                    add.Click += (sender, e) => { descriptor.Add(); fill(); };
                    remove.Click += (sender, e) => { descriptor.RemoveAt(entries.SelectedIndex); fill(); };
                    fill();
                    form.Text = ((DisplayNameAttribute)TypeDescriptor.GetAttributes(value)[typeof(DisplayNameAttribute)]).DisplayName;
                    form.Controls.Add(entries);
                    form.Controls.Add(buttons);
                    form.AcceptButton = close;
                    service.ShowDialog(form);
                }
                if (context != null)
                {
                    context.OnComponentChanged();
                }
                return value;
            }

            /// <summary>"[index] " and the texts of the item's properties.</summary>
            private static string EntryText(int index, object item)
            {
                string text = "[" + index + "]";
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(item))
                {
                    text += " " + property.Converter.ConvertToString(property.GetValue(item));
                }
                return text;
            }
        }
    }
}
