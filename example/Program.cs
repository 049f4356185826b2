// Ejemplo: hace la parte de un cliente COM contra el servidor de aplicaciones (p. ej. el stand-in de stubs/AppServer).
// Uso: Example.exe servidor puerto usuario "sentencia SQL"
using System;
using RemoteDataGateway;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            using (var cliente = new RemoteDataClient())
            {
                cliente.Set_Appserver(args[0], args[1]);

                object datosLogin;
                string error;
                int resultado = cliente.ProgramLogin(new object[] { args[2] }, out datosLogin, out error);
                Console.WriteLine("ProgramLogin: {0} datos: {1} error: {2}", resultado, Unir(datosLogin), error);

                Console.WriteLine("BuscarFechaServidor: {0}", cliente.BuscarFechaServidor());

                object datosSQL;
                resultado = cliente.EjecutarSQL(new object[] { args[3] }, out datosSQL, out error);
                Console.WriteLine("EjecutarSQL: {0} datos: {1} error: {2}", resultado, Unir(datosSQL), error);
            }
        }

        static string Unir(object datos)
        {
            var arreglo = datos as object[];
            return arreglo == null ? Convert.ToString(datos) : string.Join(", ", arreglo);
        }
    }
}
