// Stand-in for the host's platform management definitions (torneTec.InterfaceDefinitions.PlatformManagement).
namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    public enum PfmPlatformType { PFMT_LIN_Monitoring }

    public enum WizardPurpose { AddPlatform, ChangePlatform }

    public enum ExtensionInformation { ConnectionModeValuesExtended, OtherInformation }
}
