/*
 * Runs one client session against the application server. The server address, service name, user
 * and password come from the command line or from defaults. It sets the address on a KNmHsupa,
 * logs in and picks a company, then writes two rows, reads them back and runs a query, printing
 * each result. The using block disposes the KNmHsupa when the calls end or when one throws.
 */
using System;
using System.Linq;
using KNmHsupaBD;

namespace Example
{
    /// <summary>
    /// Does the desktop client's part: connects, logs in and makes a few calls, printing what comes back.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Formats nested object arrays recursively inside braces, so the delta below prints as
        /// {{1, Ana}, {2, Luis}}; a null prints as an empty string through Convert.ToString.
        /// </summary>
        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
        }

        public static void Main(string[] args)
        {
            // Given arguments fill the first places and Skip drops that many defaults, so the
            // single argument otro:9000 gives otro:9000, KNmHsupaWCF, usuario, clave; arguments
            // past the fourth are kept but never read.
            string[] valores = args.Concat(new[] { "localhost:8733", "KNmHsupaWCF", "usuario", "clave" }.Skip(args.Length)).ToArray();
            using (KNmHsupa servidor = new KNmHsupa())
            {
                servidor.Set_Appserver(valores[0], valores[1]);
                object salida;
                string error;
                int retorno = servidor.ProgramLogin(new object[] { valores[2], valores[3] }, out salida, out error);
                Console.WriteLine("ProgramLogin: " + retorno + " " + Texto(salida) + " " + error);
                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                servidor.AsignaEmpresa(new object[] { "01" });

                int errores;
                object owner = null;
                object delta = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
                // Each inner array is one row of the Empleados provider; owner goes in as null.
                Console.WriteLine("AS_ApplyUpdates: " + Texto(servidor.AS_ApplyUpdates("Empleados", delta, 0, out errores, ref owner)) + ", errores " + errores);

                int registros;
                object parametros = DBNull.Value;
                // Count -1 asks for every row stored under Empleados, including the two just
                // applied.
                object filas = servidor.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + registros + " " + Texto(filas));

                retorno = servidor.EjecutarSQL(new object[] { "SELECT * FROM Empleados" }, out salida, out error);
                Console.WriteLine("EjecutarSQL: " + retorno + " " + Texto(salida) + " " + error);
            }
        }
    }
}
