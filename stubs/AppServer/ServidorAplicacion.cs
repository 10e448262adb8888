// Stand-in: a plain replacement of the application server, so that KNmHsupa has something to talk to.
// It keeps rows in memory and answers every call from what it receives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KactusDiscovery;
using KNmHsupaBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKNmHsupaWCF
    {
        /// <summary>
        /// Rows per provider name, shared by every session of the process.
        /// </summary>
        private static readonly Dictionary<string, List<object>> filas = new Dictionary<string, List<object>>();
        private string usuario;
        private object empresa;

        #region Arranque
        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(args.Length > 0 ? args[0] : "localhost:8733", args.Length > 1 ? args[1] : "KNmHsupaWCF");
            Console.WriteLine("Escuchando en " + host.BaseAddresses[0] + "; Enter para terminar");
            Console.ReadLine();
            host.Close();
        }

        /// <summary>
        /// Opens the service on net.tcp://{servidor}/{servicio}.
        /// </summary>
        public static ServiceHost Abrir(string servidor, string servicio)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorAplicacion), new Uri("net.tcp://" + servidor + "/" + servicio));
            TiposConocidosBehavior.Aplicar(host.AddServiceEndpoint(typeof(IKNmHsupaWCF), new NetTcpBinding(SecurityMode.None), ""));
            host.Open();
            return host;
        }
        #endregion

        #region Apoyo
        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
        }

        /// <summary>
        /// Prints the operation and what it received, and refuses it while the session has not logged in.
        /// </summary>
        private void Recibir(string operacion, params object[] valores)
        {
            Console.WriteLine(operacion + " " + Texto(valores));
            if (usuario == null && operacion != "ProgramLogin")
            {
                throw new FaultException("La sesion no ha ingresado");
            }
        }

        private object[] Responder(params object[] recibido)
        {
            return new object[] { usuario, empresa }.Concat(recibido).ToArray();
        }

        private static List<object> Filas(string ProviderName)
        {
            List<object> lista;
            if (!filas.TryGetValue(ProviderName, out lista))
            {
                filas[ProviderName] = lista = new List<object>();
            }
            return lista;
        }
        #endregion

        #region IKNmHsupaWCF Members
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (filas)
            {
                Filas(ProviderName).AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object[] resultado;
            lock (filas)
            {
                List<object> lista = Filas(ProviderName);
                resultado = lista.Take(Count == -1 ? lista.Count : Count).ToArray();
            }
            RecsOut = resultado.Length;
            return resultado;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibir("AS_DataRequest", ProviderName, Data);
            return Responder(ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            lock (filas)
            {
                return string.Join(",", filas.Where(par => par.Value.Count > 0).Select(par => par.Key));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibir("AS_GetParams", ProviderName, OwnerData);
            return Responder(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibir("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            lock (filas)
            {
                return Filas(ProviderName).FirstOrDefault(fila => Equals(((object[])fila)[0], ((object[])Row)[0]));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibir("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new FaultException("El comando esta vacio");
            }
            Console.WriteLine("Ejecutado: " + CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("ProgramLogin", (object)pDataIN);
            pDataOUT = null;
            pStError = "";
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacios";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", (object)pDataIN);
            pDataOUT = Responder(pDataIN);
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Responder(pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", (object)pDataIN);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", (object)pDataIN);
            pDataOUT = Responder(pDataIN);
            pStError = "";
            return pDataIN.Length;
        }
        #endregion
    }
}
