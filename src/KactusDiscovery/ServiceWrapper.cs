using System.ServiceModel;

namespace KactusDiscovery
{
	/// <summary>
	/// Builds the WCF channel for contract T from the two address values: valueA is the server's
	/// host name and valueB its port. The contract needs a session, so the binding is NetTcpBinding,
	/// without transport security.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public T Channel { get; private set; }

		public ServiceWrapper(string valueA, string valueB)
		{
			EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
			Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
		}
	}
}
