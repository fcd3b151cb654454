// Stand-in for the host's variable description model (torneTec.Common.VariableFramework.VariableDescriptionModel): a container holds a description file's path.
namespace torneTec.Common.VariableFramework.VariableDescriptionModel
{
    public interface IVariableDescriptionContainer
    {
        string FilePath { get; }
    }

    public interface IVariableDescription
    {
        IVariableDescriptionContainer Container { get; }
    }

    /// <summary>A variable description file as the host hands it to a platform.</summary>
    public class VariableDescriptionContainer : IVariableDescriptionContainer
    {
        public VariableDescriptionContainer(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }
    }
}
