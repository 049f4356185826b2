// Stand-in del servidor de aplicaciones: atiende el contrato IKNmRaumcWCF por net.tcp para el ejemplo y las pruebas.
// No es el servidor real: no hay base de datos ni ejecuta SQL; cada respuesta se arma con los argumentos recibidos
// o con lo que guardaron llamadas anteriores.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using RemoteDataGateway.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicaciones : IKNmRaumcWCF
    {
        // Ultimo paquete de datos aplicado a cada proveedor, comun a todas las sesiones
        static readonly Dictionary<string, object> paquetes = new Dictionary<string, object>();
        static int ingresos;
        public static readonly List<string> Salidas = new List<string>();

        object empresa;

        public static ServiceHost Abrir(int puerto)
        {
            var host = new ServiceHost(typeof(ServidorAplicaciones));
            host.AddServiceEndpoint(typeof(IKNmRaumcWCF), new NetTcpBinding(SecurityMode.None),
                string.Format("net.tcp://127.0.0.1:{0}/IKNmRaumcWCF", puerto));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8090;
            Abrir(puerto);
            Console.WriteLine("Servidor de aplicaciones (stand-in) escuchando en net.tcp://127.0.0.1:{0}/IKNmRaumcWCF", puerto);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Unir(object[] datos)
        {
            return datos == null ? "" : string.Join(",", datos.Select(dato => dato ?? "(null)"));
        }

        static object Paquete(string ProviderName)
        {
            lock (paquetes)
            {
                object paquete;
                if (!paquetes.TryGetValue(ProviderName, out paquete))
                    throw new FaultException("El proveedor " + ProviderName + " no tiene datos aplicados");
                return paquete;
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (paquetes)
                paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var paquete = Paquete(ProviderName);
            int registros = paquete is byte[] ? ((byte[])paquete).Length : 1;
            RecsOut = Count < 0 ? registros : Math.Min(Count, registros);
            OwnerData = string.Format("{0}|{1}|{2}:{3}", Options, CommandText, Params.Length, Unir(Params));
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Paquete(ProviderName);
            return string.Format("{0}|{1}:{2}", ProviderName, Data.Length, Unir(Data));
        }

        public object AS_GetProviderNames()
        {
            lock (paquetes)
                return string.Join(",", paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Paquete(ProviderName);
            return string.Format("{0}|{1}", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Paquete(ProviderName);
            return string.Format("{0}|{1}|{2}|{3}", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Paquete(ProviderName);
            OwnerData = string.Format("{0}|{1}|{2}|{3}", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var usuario = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(usuario))
            {
                pDataOUT = new object[0];
                pStError = "Usuario no informado";
                return 1;
            }
            pDataOUT = new object[] { usuario, Interlocked.Increment(ref ingresos) };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            lock (Salidas)
                Salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(programa => (object)string.Format("{0}/{1}/{2}.exe {3}", pStTipUsua, pStCodUsua, programa, pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var sentencia = pDataIN[0] as string;
            if (string.IsNullOrEmpty(sentencia))
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = new object[] { empresa, sentencia };
            pStError = "";
            return 0;
        }
    }
}
