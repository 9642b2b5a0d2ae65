// Stand-in for Websockets.DroidBridge: BridgeProxy, the receiver of a connection's events
// (Raise* callbacks, overridden by the app) and holder of its client certificate data.
namespace Websockets.DroidBridge
{
    public class BridgeProxy : Java.Lang.Object
    {
        internal byte[] CertificateData { get; private set; }

        internal string CertificateKey { get; private set; }

        /// <summary>
        /// The client certificate as PKCS#12 bytes and its password; empty data means no client
        /// certificate. The name is not used.
        /// </summary>
        public void SetData(string name, byte[] data, string key)
        {
            CertificateData = data;
            CertificateKey = key;
        }

        public virtual void RaiseOpened()
        {
        }

        public virtual void RaiseClosed()
        {
        }

        public virtual void RaiseError(string message)
        {
        }

        public virtual void RaiseLog(string message)
        {
        }

        public virtual void RaiseMessage(string message)
        {
        }
    }
}
