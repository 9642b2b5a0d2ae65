/*
 * Binds the okhttp3 Dns Java interface; Lookup takes a host name and returns the resolved
 * addresses as a list of Java InetAddress objects.
 */
using System;
using System.Collections.Generic;

namespace Okhttp3 {

	// Metadata.xml XPath interface reference: path="/api/package[@name='okhttp3']/interface[@name='Dns']"
	[global::Android.Runtime.Register ("okhttp3/Dns", "", "Okhttp3.IDnsInvoker")]
	public interface IDns : global::Android.Runtime.IJavaObject, IDisposable {

		[global::Android.Runtime.Register ("lookup", "(Ljava/lang/String;)Ljava/util/List;", "GetLookup_Ljava_lang_String_Handler:Okhttp3.IDnsInvoker, Sharelink.Plugin")]
		IList<global::Java.Net.InetAddress> Lookup (string p0);
	}
}
