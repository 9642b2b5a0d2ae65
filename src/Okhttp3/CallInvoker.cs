/*
 * Binds the okhttp3 Call Java interface, one prepared HTTP request that can be run once, either
 * blocking through Execute or in the background through Enqueue, and that can also be cancelled,
 * queried or cloned.
 */
using System;

namespace Okhttp3 {

	// Metadata.xml XPath interface reference: path="/api/package[@name='okhttp3']/interface[@name='Call']"
	[global::Android.Runtime.Register ("okhttp3/Call", "", "Okhttp3.ICallInvoker")]
	public interface ICall : global::Java.Lang.ICloneable, global::Android.Runtime.IJavaObject, IDisposable, global::Java.Interop.IJavaPeerable {

		/// <summary>
		/// A read-only property backed by Java isCanceled(); the Register attribute sits on the
		/// getter because Java exposes it as a method.
		/// </summary>
		bool IsCanceled {
			[global::Android.Runtime.Register ("isCanceled", "()Z", "GetIsCanceledHandler:Okhttp3.ICallInvoker, Sharelink.Plugin")]
			get;
		}

		bool IsExecuted {
			[global::Android.Runtime.Register ("isExecuted", "()Z", "GetIsExecutedHandler:Okhttp3.ICallInvoker, Sharelink.Plugin")]
			get;
		}

		[global::Android.Runtime.Register ("cancel", "()V", "GetCancelHandler:Okhttp3.ICallInvoker, Sharelink.Plugin")]
		void Cancel ();

		/// <summary>
		/// Maps to Java clone() returning Call, which gives a fresh ICall for the same request.
		/// </summary>
		[global::Android.Runtime.Register ("clone", "()Lokhttp3/Call;", "GetCloneHandler:Okhttp3.ICallInvoker, Sharelink.Plugin")]
		ICall Clone ();

		/// <summary>
		/// Enqueue reports the outcome to the ICallback's OnResponse or OnFailure, while Execute
		/// blocks and returns the Response itself.
		/// </summary>
		[global::Android.Runtime.Register ("enqueue", "(Lokhttp3/Callback;)V", "GetEnqueue_Lokhttp3_Callback_Handler:Okhttp3.ICallInvoker, Sharelink.Plugin")]
		void Enqueue (ICallback p0);

		[global::Android.Runtime.Register ("execute", "()Lokhttp3/Response;", "GetExecuteHandler:Okhttp3.ICallInvoker, Sharelink.Plugin")]
		Response Execute ();

		[global::Android.Runtime.Register ("request", "()Lokhttp3/Request;", "GetRequestHandler:Okhttp3.ICallInvoker, Sharelink.Plugin")]
		Request Request ();
	}
}
