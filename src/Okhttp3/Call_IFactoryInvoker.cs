/*
 * Binds the okhttp3 Call$Factory Java interface, which turns a Request into an ICall that can then
 * be executed or enqueued.
 */
using System;

namespace Okhttp3 {

	// Metadata.xml XPath interface reference: path="/api/package[@name='okhttp3']/interface[@name='Call$Factory']"
	[global::Android.Runtime.Register ("okhttp3/Call$Factory", "", "Okhttp3.ICallFactoryInvoker")]
	public interface ICallFactory : global::Android.Runtime.IJavaObject, IDisposable {

		[global::Android.Runtime.Register ("newCall", "(Lokhttp3/Request;)Lokhttp3/Call;", "GetNewCall_Lokhttp3_Request_Handler:Okhttp3.ICallFactoryInvoker, Sharelink.Plugin")]
		ICall NewCall (Request p0);
	}
}
