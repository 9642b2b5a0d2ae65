/*
 * Binds the okhttp3 Interceptor Java interface.
 */
using System;

namespace Okhttp3 {

	// Metadata.xml XPath interface reference: path="/api/package[@name='okhttp3']/interface[@name='Interceptor']"
	[global::Android.Runtime.Register ("okhttp3/Interceptor", "", "Okhttp3.IInterceptorInvoker")]
	public interface IInterceptor : global::Android.Runtime.IJavaObject, IDisposable {

		/// <summary>
		/// Receives the Interceptor$Chain, bound here as IInterceptorChain, and returns the
		/// Response passed back up the chain.
		/// </summary>
		[global::Android.Runtime.Register ("intercept", "(Lokhttp3/Interceptor$Chain;)Lokhttp3/Response;", "GetIntercept_Lokhttp3_Interceptor_Chain_Handler:Okhttp3.IInterceptorInvoker, Sharelink.Plugin")]
		Response Intercept (IInterceptorChain p0);
	}
}
