using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal WCF del contrato T hacia el servidor de aplicaciones.
    /// valueA: nombre o direccion del servidor; valueB: puerto TCP.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var direccion = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name));
            var fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion);
            Channel = fabrica.CreateChannel();
        }
    }
}
