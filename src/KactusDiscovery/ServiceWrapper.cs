using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Builds the WCF channel for contract T from the server's host name and port. The contract
	/// needs a session, so the binding is NetTcpBinding, without transport security.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public T Channel { get; private set; }

		public ServiceWrapper(string host, string port)
		{
			EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
			Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
		}
	}
}
