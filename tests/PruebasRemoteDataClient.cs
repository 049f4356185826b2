using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using RemoteDataGateway;
using Xunit;

namespace Tests
{
    // Hospeda el stand-in del servidor de aplicaciones en un puerto libre de loopback
    public class Servidor : IDisposable
    {
        public readonly int Puerto;
        ServiceHost host;

        public Servidor()
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorAplicaciones.Abrir(Puerto);
        }

        public void Reiniciar()
        {
            host.Close();
            host = ServidorAplicaciones.Abrir(Puerto);
        }

        public void Dispose()
        {
            host.Close();
        }
    }

    public class PruebasRemoteDataClient : IClassFixture<Servidor>
    {
        readonly Servidor servidor;

        public PruebasRemoteDataClient(Servidor servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYRechazaVacio()
        {
            var cliente = new RemoteDataClient();
            cliente.Set_Appserver("127.0.0.1", servidor.Puerto.ToString());
            object datos;
            string error;

            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.Equal("ana", ((object[])datos)[0]);

            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario no informado", error);
        }
    }
}
