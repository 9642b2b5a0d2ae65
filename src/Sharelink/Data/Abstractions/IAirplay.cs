/*
 * Describes an AirPlay configuration as nested read/write interfaces, with separate entries for
 * two network interfaces, Eth0 and Eth1. Each Avahi interface holds a list of services plus a
 * proxy flag. Each service holds a type and a list of detail records. Each record carries its
 * addresses, name, port and a bag of string properties.
 */
using System.Collections.Generic;

namespace Sharelink.Data.Abstractions
{
	public interface IAirplay
	{
		/// <summary>
		/// These are two parallel branches, both keyed by Eth0 and Eth1: AirplayInterfaces holds
		/// the enable switches, and AirplayAvahiInterfaces holds the advertised services.
		/// </summary>
		IAirplayInterfaces		AirplayInterfaces		{ get; }
		IAirplayAvahiInterfaces	AirplayAvahiInterfaces	{ get; }
	}

	public interface IAirplayInterface
	{
		bool Enabled { get; set; }
	}

	public interface IAirplayInterfaces
	{
		IAirplayInterface Eth0 { get; set; }
		IAirplayInterface Eth1 { get; set; }
	}

	public interface IAirplayAvahiInterface
	{
		List<IAirplayAvahiService>	Services	{ get; set; }
		bool						EnableProxy	{ get; set; }
	}

	public interface IAirplayAvahiInterfaces
	{
		IAirplayAvahiInterface Eth0 { get; set; }
		IAirplayAvahiInterface Eth1 { get; set; }
	}

	public interface IAirplayAvahiService
	{
		List<IAirplayServiceDetails>	Info	{ get; set; }
		string							Type	{ get; set; }
	}

	public interface IAirplayServiceDetails
	{
		string						IPAddress	{ get; set; }
		string						MacAddress	{ get; set; }
		string						Name		{ get; set; }
		/// <summary>
		/// Port is the only numeric member of the details; every other member is a string.
		/// </summary>
		int							Port		{ get; set; }
		IAirplayServiceProperties	Properties	{ get; set; }
		string						Type		{ get; set; }
	}

	/// <summary>
	/// Every property is a string, so a consumer must parse any value it needs as a number or as
	/// flags.
	/// </summary>
	public interface IAirplayServiceProperties
	{
		string DeviceId	{ get; set; }
		string Features	{ get; set; }
		string Flags	{ get; set; }
		string Model	{ get; set; }
		string pi		{ get; set; }
		string pk		{ get; set; }
		string srcvers	{ get; set; }
		string vv		{ get; set; }

		string am	{ get; set; }
		string ch	{ get; set; }
		string cn	{ get; set; }
		string da	{ get; set; }
		string ek	{ get; set; }
		string et	{ get; set; }
		string ft	{ get; set; }
		string md	{ get; set; }
		string pw	{ get; set; }
		string sf	{ get; set; }
		string sm	{ get; set; }
		string sr	{ get; set; }
		string ss	{ get; set; }
		string sv	{ get; set; }
		string tp	{ get; set; }
		string txtvers	{ get; set; }
		string vn	{ get; set; }
		string vs	{ get; set; }
	}
}
