/*
 * Contract for a service that returns a message log as an observable collection of RemanMessage
 * items and carries a read-write IsParseConfigArea flag.
 */
using System.Collections.ObjectModel;
using MileBex.Modules.Kernel.Events;
using MileBex.Modules.Kernel.Protocol;
using MileBex.Modules.Kernel.Services;
using Microsoft.Practices.Composite.Events;
using System.Windows;
using MileBex.Modules.RemoteCommissioning.Models;
using MileBex.Customization;

namespace MileBex.Modules.RemoteCommissioning.Services {
	public interface IRecomLogService {
		ObservableCollection<RemanMessage> GetMessageLog();
		bool IsParseConfigArea {
			get;
			set;
		}
	}
}
