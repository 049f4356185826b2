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
        /// <summary>
        /// The port is fixed at construction and reused by Reiniciar, so clients created before a
        /// restart still point at the reopened host.
        /// </summary>
        public readonly int Puerto;
        ServiceHost host;

        public Servidor()
        {
            // Port 0 makes the OS pick a free port. Stop releases it so that ServiceHost can bind
            // the same number right after.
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

    /// <summary>
    /// The fixture is created once before the first test of this class and disposed after the last,
    /// which closes the host.
    /// </summary>
    public class PruebasRemoteDataClient : IClassFixture<Servidor>
    {
        readonly Servidor servidor;

        public PruebasRemoteDataClient(Servidor servidor)
        {
            this.servidor = servidor;
        }

        RemoteDataClient Cliente()
        {
            var cliente = new RemoteDataClient();
            cliente.Set_Appserver("127.0.0.1", servidor.Puerto.ToString());
            return cliente;
        }

        /// <summary>
        /// The login result is ignored, so Conectar("") still returns a client whose login was
        /// rejected. The reconnection test uses such a client.
        /// </summary>
        RemoteDataClient Conectar(string usuario)
        {
            var cliente = Cliente();
            object datos;
            string error;
            cliente.ProgramLogin(new object[] { usuario }, out datos, out error);
            return cliente;
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYRechazaVacio()
        {
            var cliente = Cliente();
            object datos;
            string error;

            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.Equal("ana", ((object[])datos)[0]);

            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario no informado", error);
        }

        [Fact]
        public void LlamadasDelPrograma_LleganAlServidor()
        {
            using (var cliente = Conectar("ana"))
            {
                object datos;
                // Generic returns the input array unchanged, and its count is the length, here 2.
                Assert.Equal(2, cliente.Generic(new object[] { "a", 7 }, out datos));
                Assert.Equal(new object[] { "a", 7 }, (object[])datos);

                Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

                cliente.ActualizarSalidas("PRG01");
                // The list is read directly because the host runs in this process.
                Assert.Contains("PRG01", ServidorAplicaciones.Salidas);

                cliente.BuscarPathProgramaArreglo(new object[] { "nomina", "vacaciones" }, "-x", "ADM", "ana", out datos);
                Assert.Equal(new object[] { "ADM/ana/nomina.exe -x", "ADM/ana/vacaciones.exe -x" }, (object[])datos);

                Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void EjecutarSQL_UsaLaEmpresaAsignadaYDevuelveElErrorDelServidor()
        {
            using (var cliente = Conectar("ana"))
            {
                object datos;
                string error;
                cliente.AsignaEmpresa(new object[] { "EMP1" });
                Assert.Equal(0, cliente.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
                Assert.Equal(new object[] { "EMP1", "select 1" }, (object[])datos);

                Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out datos, out error));
                Assert.Equal("Sentencia SQL vacia", error);
            }
        }

        [Fact]
        public void EscriturasDelProveedor()
        {
            using (var cliente = Conectar("ana"))
            {
                int errores;
                object dueno = "d";
                Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("escritura", new byte[] { 1, 2 }, 0, out errores, ref dueno));
                Assert.Equal(0, errores);

                object parametros = "p";
                cliente.AS_Execute("escritura", "borrar", ref parametros, ref dueno);
                Assert.Equal("escritura|borrar|p|d", dueno);
            }
        }

        [Fact]
        public void LecturasDelProveedor()
        {
            using (var cliente = Conectar("ana"))
            {
                int cantidad;
                object dueno = "d";
                var paquete = new byte[] { 5, 6, 7 };
                cliente.AS_ApplyUpdates("lectura", paquete, 0, out cantidad, ref dueno);

                object parametros = new object[] { "x", 9 };
                // The stored package has 3 bytes and Count is 2, so RecsOut is min(2, 3) = 2.
                // OwnerData follows Options|CommandText|params count:items, giving "4|sel|2:x,9".
                Assert.Equal(paquete, cliente.AS_GetRecords("lectura", 2, out cantidad, 4, "sel", ref parametros, ref dueno));
                Assert.Equal(2, cantidad);
                Assert.Equal("4|sel|2:x,9", dueno);

                // The call above overwrote dueno, so it is reset before the next expected strings
                // are built.
                dueno = "d";
                Assert.Equal("lectura|d", cliente.AS_GetParams("lectura", ref dueno));
                Assert.Equal("lectura|fila|3|d", cliente.AS_RowRequest("lectura", "fila", 3, ref dueno));
                // Other tests add their own provider names to the shared dictionary, so only
                // membership is checked.
                Assert.Contains("lectura", ((string)cliente.AS_GetProviderNames()).Split(','));
                Assert.Equal("lectura|2:a,b", cliente.AS_DataRequest("lectura", new object[] { "a", "b" }));
            }
        }

        [Fact]
        public void ConversionesDeArgumentos()
        {
            using (var cliente = Conectar("ana"))
            {
                int cantidad;
                object dueno = "d";
                cliente.AS_ApplyUpdates("conversion", new byte[] { 1 }, 0, out cantidad, ref dueno);

                // DBNull.Value arrives at the server as a one-element array whose item joins to an
                // empty string. A null CommandText leaves an empty field, giving "0||1:".
                object parametros = DBNull.Value;
                cliente.AS_GetRecords("conversion", -1, out cantidad, 0, null, ref parametros, ref dueno);
                Assert.Equal("0||1:", dueno);

                parametros = 8;
                cliente.AS_GetRecords("conversion", -1, out cantidad, 0, "sel", ref parametros, ref dueno);
                Assert.Equal("0|sel|1:8", dueno);
                // After the call the client's ref Params argument reads "", not the 8 that was
                // passed.
                Assert.Equal("", parametros);

                Assert.Equal("conversion|1:", cliente.AS_DataRequest("conversion", DBNull.Value));

                object datos;
                Assert.Equal(1, cliente.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, (object[])datos);
            }
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMException()
        {
            using (var cliente = Conectar("ana"))
            {
                object dueno = null;
                var ex = Assert.Throws<COMException>(() => cliente.AS_GetParams("sinDatos", ref dueno));
                Assert.Contains("El proveedor sinDatos no tiene datos aplicados", ex.Message);
            }
        }

        [Fact]
        public void Reconexion_TrasReiniciarElServidor()
        {
            // All four clients connect before the restart. The last one uses an empty user, so its
            // login is rejected.
            var lectura = Conectar("ana");
            var sql = Conectar("ana");
            var generico = Conectar("ana");
            var rechazado = Conectar("");
            int cantidad;
            object dueno = "d";
            lectura.AS_ApplyUpdates("reconexion", new byte[] { 1 }, 0, out cantidad, ref dueno);

            servidor.Reiniciar();

            object parametros = DBNull.Value;
            // The package applied before the restart is still returned afterwards.
            Assert.Equal(new byte[] { 1 }, lectura.AS_GetRecords("reconexion", -1, out cantidad, 0, "", ref parametros, ref dueno));

            object datos;
            string error;
            // After the restart this client still gets result 0 from EjecutarSQL.
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 1" }, out datos, out error));

            // This client gets a COMException with this message after the restart.
            var ex = Assert.Throws<COMException>(() => generico.Generic(new object[] { "a" }, out datos));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);

            // The client whose login was rejected gets a COMException whose message is exactly the
            // login error text.
            ex = Assert.Throws<COMException>(() => rechazado.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal("Usuario no informado", ex.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            var cliente = Conectar("ana");
            cliente.Dispose();
            object datos;
            // Once disposed, the client throws a COMException on any further call.
            Assert.Throws<COMException>(() => cliente.Generic(new object[] { "a" }, out datos));
        }
    }
}
