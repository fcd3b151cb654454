// Stand-in for the host's legacy variable description wrapper (torneTec.LegacyVarDescWrapper): wraps and unwraps a container.
using System.IO;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.LegacyVarDescInterfaces;

namespace torneTec.LegacyVarDescWrapper
{
    public class LegacyVarDescFacade
    {
        public IVDVariableDescription AddVariableDescription(IVariableDescriptionContainer container)
        {
            return new LegacyVariableDescription(container);
        }

        public IVariableDescription GetModernForLegacy(IVDVariableDescription legacyVariableDescription)
        {
            return new ModernVariableDescription(((LegacyVariableDescription)legacyVariableDescription).Container);
        }
    }

    /// <summary>The legacy view of a variable description container.</summary>
    public class LegacyVariableDescription : IVDVariableDescription
    {
        public LegacyVariableDescription(IVariableDescriptionContainer container)
        {
            Container = container;
        }

        public IVariableDescriptionContainer Container { get; private set; }

        public override string ToString()
        {
            return Path.GetFileName(Container.FilePath);
        }
    }

    /// <summary>The modern view of a variable description container.</summary>
    public class ModernVariableDescription : IVariableDescription
    {
        public ModernVariableDescription(IVariableDescriptionContainer container)
        {
            Container = container;
        }

        public IVariableDescriptionContainer Container { get; private set; }
    }
}
