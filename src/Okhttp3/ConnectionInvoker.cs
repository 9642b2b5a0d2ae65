/*
 * Binds the okhttp3 Connection Java interface, which exposes details of an open connection: its
 * TLS handshake, the negotiated protocol, its route and the underlying socket.
 */
using System;

namespace Okhttp3 {

	// Metadata.xml XPath interface reference: path="/api/package[@name='okhttp3']/interface[@name='Connection']"
	[global::Android.Runtime.Register ("okhttp3/Connection", "", "Okhttp3.IConnectionInvoker")]
	public interface IConnection : global::Android.Runtime.IJavaObject, IDisposable {

		/// <summary>
		/// Each of the four members maps to a plain Java method with no arguments.
		/// </summary>
		[global::Android.Runtime.Register ("handshake", "()Lokhttp3/Handshake;", "GetHandshakeHandler:Okhttp3.IConnectionInvoker, Sharelink.Plugin")]
		Handshake Handshake ();

		[global::Android.Runtime.Register ("protocol", "()Lokhttp3/Protocol;", "GetProtocolHandler:Okhttp3.IConnectionInvoker, Sharelink.Plugin")]
		Protocol Protocol ();

		[global::Android.Runtime.Register ("route", "()Lokhttp3/Route;", "GetRouteHandler:Okhttp3.IConnectionInvoker, Sharelink.Plugin")]
		Route Route ();

		/// <summary>
		/// Returns the Java.Net.Socket binding, not a System.Net socket.
		/// </summary>
		[global::Android.Runtime.Register ("socket", "()Ljava/net/Socket;", "GetSocketHandler:Okhttp3.IConnectionInvoker, Sharelink.Plugin")]
		global::Java.Net.Socket Socket ();
	}
}
