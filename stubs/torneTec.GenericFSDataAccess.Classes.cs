// Stand-in for the host's description file access (torneTec.GenericFSDataAccess.Classes): checks FIBEX and AUTOSAR files for a LIN cluster.
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using torneTec.LegacyVarDescInterfaces;
using torneTec.LegacyVarDescWrapper;

namespace torneTec.GenericFSDataAccess.Classes
{
    public class FSDataAccess
    {
        private readonly LinAccess lin = new LinAccess();

        public LinAccess Lin { get { return lin; } }
    }

    public class LinAccess
    {
        /// <summary>The description is an XML file with a FIBEX or AUTOSAR root element.</summary>
        public bool ImporterSupportsFibexAndAutosar(IVDVariableDescription variableDescription)
        {
            XElement root = Load(variableDescription);
            return root != null && (root.Name.LocalName == "FIBEX" || root.Name.LocalName == "AUTOSAR");
        }

        /// <summary>The description declares a LIN cluster: AUTOSAR LIN-CLUSTER, or a FIBEX CLUSTER whose PROTOCOL is LIN.</summary>
        public bool ClusterIsOfCorrectBusType(IVDVariableDescription variableDescription)
        {
            XElement root = Load(variableDescription);
            if (root == null)
            {
                return false;
            }
            if (root.Name.LocalName == "AUTOSAR")
            {
                return root.Descendants().Any(e => e.Name.LocalName == "LIN-CLUSTER");
            }
            return root.Descendants()
                .Where(e => e.Name.LocalName == "CLUSTER")
                .Any(c => c.Descendants().Any(p => p.Name.LocalName == "PROTOCOL" && p.Value.Trim() == "LIN"));
        }

        private static XElement Load(IVDVariableDescription variableDescription)
        {
            LegacyVariableDescription description = variableDescription as LegacyVariableDescription;
            if (description == null)
            {
                return null;
            }
            try
            {
                return XDocument.Load(description.Container.FilePath).Root;
            }
            catch (XmlException)
            {
                return null;
            }
        }
    }
}
