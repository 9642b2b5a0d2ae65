/*
 * Binds the okhttp3 CookieJar Java interface, which supplies cookies for an outgoing request URL
 * and stores the cookies a response sets.
 */
using System;
using System.Collections.Generic;

namespace Okhttp3 {

	// Metadata.xml XPath interface reference: path="/api/package[@name='okhttp3']/interface[@name='CookieJar']"
	[global::Android.Runtime.Register ("okhttp3/CookieJar", "", "Okhttp3.ICookieJarInvoker")]
	public interface ICookieJar : global::Android.Runtime.IJavaObject, IDisposable {

		/// <summary>
		/// The Java List return type appears here as IList&lt;Cookie&gt;, looked up by the
		/// request's HttpUrl.
		/// </summary>
		[global::Android.Runtime.Register ("loadForRequest", "(Lokhttp3/HttpUrl;)Ljava/util/List;", "GetLoadForRequest_Lokhttp3_HttpUrl_Handler:Okhttp3.ICookieJarInvoker, Sharelink.Plugin")]
		IList<Cookie> LoadForRequest (HttpUrl p0);

		/// <summary>
		/// Receives the response URL and the cookies to keep for it.
		/// </summary>
		[global::Android.Runtime.Register ("saveFromResponse", "(Lokhttp3/HttpUrl;Ljava/util/List;)V", "GetSaveFromResponse_Lokhttp3_HttpUrl_Ljava_util_List_Handler:Okhttp3.ICookieJarInvoker, Sharelink.Plugin")]
		void SaveFromResponse (HttpUrl p0, IList<Cookie> p1);
	}
}
