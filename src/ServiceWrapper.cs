using System.ServiceModel;

namespace KactusDiscovery {
	/// <summary>
	/// Crea un canal WCF nuevo hacia net.tcp://{valueA}/{valueB}: valueA es el servidor como
	/// host:puerto y valueB el nombre del servicio. El contrato exige sesión, que net.tcp da.
	/// </summary>
	public class ServiceWrapper<T> {
		public T Channel { get; private set; }

		public ServiceWrapper(string valueA, string valueB) {
			var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
				new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
			Channel = factory.CreateChannel();
		}
	}
}
