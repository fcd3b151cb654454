// Stand-in for the host's interface selection editor of the property grid (torneTec.PlatformObjects.UITypeEditors).
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using torneTec.PlatformObjects.Controls.InterfaceSelectionControl.BaseImplementation;
using torneTec.PlatformObjects.Controls.InterfaceSelectionWizardPage;

namespace torneTec.PlatformObjects.UITypeEditors
{
    /// <summary>A modal editor that shows the selection page for the edited root and selects on OK.</summary>
    public class InterfaceSelectionUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            InterfaceSelectionRoot root = value as InterfaceSelectionRoot;
            IWindowsFormsEditorService service = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (root == null || service == null)
            {
                return value;
            }
            using (Form form = new Form())
            {
                InterfaceSelectionWizardPage page = new InterfaceSelectionWizardPage(root) { Dock = DockStyle.Fill };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Text = "Interface selection";
                form.Controls.Add(page);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (service.ShowDialog(form) == DialogResult.OK)
                {
                    page.Apply();
                    if (context != null)
                    {
                        context.OnComponentChanged();
                    }
                }
            }
            return value;
        }
    }
}
