// Stand-in for the host's legacy variable description interface (torneTec.LegacyVarDescInterfaces).
namespace torneTec.LegacyVarDescInterfaces
{
    public interface IVDVariableDescription { }
}
