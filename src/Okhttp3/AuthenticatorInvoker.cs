/*
 * Declares the .NET side of the okhttp3 Authenticator Java interface, bound to the Java type by
 * its Register attribute so Java code can call a .NET implementation.
 */
using System;

namespace Okhttp3 {

	// Metadata.xml XPath interface reference: path="/api/package[@name='okhttp3']/interface[@name='Authenticator']"
	[global::Android.Runtime.Register ("okhttp3/Authenticator", "", "Okhttp3.IAuthenticatorInvoker")]
	public interface IAuthenticator : global::Android.Runtime.IJavaObject, IDisposable {

		/// <summary>
		/// Maps to Java authenticate(Route, Response) returning a Request; the third Register
		/// argument names the handler getter the runtime uses to reach .NET.
		/// </summary>
		[global::Android.Runtime.Register ("authenticate", "(Lokhttp3/Route;Lokhttp3/Response;)Lokhttp3/Request;", "GetAuthenticate_Lokhttp3_Route_Lokhttp3_Response_Handler:Okhttp3.IAuthenticatorInvoker, Sharelink.Plugin")]
		Request Authenticate (Route p0, Response p1);
	}
}
