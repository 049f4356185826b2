using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal WCF del contrato T hacia el servidor de aplicaciones.
    /// servidor: nombre o direccion del servidor; puerto: puerto TCP.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            var direccion = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", servidor, puerto, typeof(T).Name));
            var fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion);
            Channel = fabrica.CreateChannel();
        }
    }
}
