/*
 * Contract for loading an XML file, given by path, into a DeviceDescriptionItem.
 */
using MileBex.Modules.Kernel.Protocol;

namespace MileBex.Modules.RemoteCommissioning.Services {
	public interface IRecomXMLService {
		DeviceDescriptionItem LoadXML(string xmlFile);
	}
}
