/*
 * Binds the okhttp3 Callback Java interface, the receiver that ICall.Enqueue reports to when an
 * asynchronous call ends.
 */
using System;

namespace Okhttp3 {

	// Metadata.xml XPath interface reference: path="/api/package[@name='okhttp3']/interface[@name='Callback']"
	[global::Android.Runtime.Register ("okhttp3/Callback", "", "Okhttp3.ICallbackInvoker")]
	public interface ICallback : global::Android.Runtime.IJavaObject, IDisposable {

		/// <summary>
		/// Receives the call and the Java IOException when the call fails.
		/// </summary>
		[global::Android.Runtime.Register ("onFailure", "(Lokhttp3/Call;Ljava/io/IOException;)V", "GetOnFailure_Lokhttp3_Call_Ljava_io_IOException_Handler:Okhttp3.ICallbackInvoker, Sharelink.Plugin")]
		void OnFailure (ICall p0, global::Java.IO.IOException p1);

		/// <summary>
		/// Receives the call and its Response when the server answers.
		/// </summary>
		[global::Android.Runtime.Register ("onResponse", "(Lokhttp3/Call;Lokhttp3/Response;)V", "GetOnResponse_Lokhttp3_Call_Lokhttp3_Response_Handler:Okhttp3.ICallbackInvoker, Sharelink.Plugin")]
		void OnResponse (ICall p0, Response p1);
	}
}
