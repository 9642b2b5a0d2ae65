/*
 * Contract for ELS lookups. It checks DNS resolution as a bool and string pair, fetches all
 * clients, and converts ElsData into device view models.
 */
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sharelink.Data.Abstractions.Services
{
	public interface IElsService
	{
		string Hostname { get; }

		Task<Tuple<bool, string>> CanResolveDns();

		Task<ElsData> GetAllClients();

		List<IDiscoveredDeviceViewModel> FromElsData(ElsData data);
	}
}
