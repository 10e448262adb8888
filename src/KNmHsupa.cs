/*
 * Exposes a session-based WCF service to COM clients. Each method converts variant arguments into
 * the object[] shapes the service contract expects, forwards the call through the one channel held
 * in com, and turns failures into COMException. Set_Appserver must run first to build the channel,
 * and ProgramLogin records its input so InicializaServer can later build a new channel and log in
 * again. Most provider methods and EjecutarSQL use that to retry once after a dropped connection,
 * while the remaining calls report the loss using Message. Dispose closes or aborts the channel
 * depending on its state.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using Midas;
namespace KNmHsupaBD
{
    /// <summary>
    /// Registered for COM with a fixed GUID and ProgID and a dual class interface, so both late-
    /// and early-bound COM clients can call its public methods.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("4C4CB4FC-158B-4AE0-AED9-1D4F6FCD37C2")]
    [ProgId("KNmHsupaBD.KNmHsupa")]
    public class KNmHsupa : IAppServerApi, IAppServer, IDisposable
    {
        /// <summary>
        /// Used in place of the exception's own text when a call times out or the connection drops.
        /// The AS_ methods and Generic append it directly after the exception type name, while the
        /// later methods put two spaces between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmHsupa()
        {

        }
        #region IAppServer Members
        /// <summary>
        /// The single channel every call goes through. It stays null until Set_Appserver runs, so a
        /// call made earlier raises NullReferenceException inside the try, and the catch-all block
        /// turns that into a COMException.
        /// </summary>
        KNmHsupaBD.ServiceReference.IKNmHsupaWCF com = null;
        /// <summary>
        /// Last input given to ProgramLogin, replayed by InicializaServer to log in again on a new
        /// channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Scratch outputs for the replayed login in InicializaServer; only g_Txterror is read, as
        /// the exception text when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Endpoint arguments from the last Set_Appserver call, reused by InicializaServer to build
        /// a replacement channel.
        /// </summary>
        private string g_servidor;
        private string g_servicio;

        /// <summary>
        /// Builds a new channel from the stored endpoint and replays the stored login. The contract
        /// requires a session, so the new channel starts a new session and the earlier login does
        /// not carry over. Any return of 1 becomes a COMException carrying the error text, whether
        /// the server refused the login or ProgramLogin caught a connection failure; any other
        /// return value counts as success.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            // ProgramLogin stores g_data_in again on this call, and it returns 1 with the error
            // text on communication or timeout failures, so a second connection failure here is
            // reported as well.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Keeps both arguments so InicializaServer can rebuild the channel later. Each call
        /// replaces com with a new channel and aborts the previous one.
        /// </summary>
        public void Set_Appserver(string servidor, string servicio)
        {
            g_servidor = servidor;
            g_servicio = servicio;
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The channel is later cast to IClientChannel for Abort, Close and State, so whatever
            // ServiceWrapper returns must support that interface.
            com = new ServiceWrapper<KNmHsupaBD.ServiceReference.IKNmHsupaWCF>(servidor, servicio).Channel;
        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// On a communication failure this reconnects, logs in again and retries once; a second
        /// failure inside the catch block is not wrapped and escapes as the raw WCF exception. A
        /// timeout is not retried.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var Return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant rather than an empty one.
                if (Return == null)
                    return DBNull.Value;
                else
                    return Return;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must come
                // before the communication catch; a fault reported by the server keeps its message
                // and is never retried.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                var Return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Return == null)
                    return DBNull.Value;
                else
                    return Return;
            }
            catch (System.TimeoutException ex)
            {
                // The server may already have applied the delta, so it is not sent again.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Anything else, including a NullReferenceException from a missing channel, is
                // reported as the exception type name followed directly by its message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }

        /// <summary>
        /// Same single retry after reconnecting as AS_ApplyUpdates, on a timeout too. Params is always reset to an
        /// empty string on success, so the caller never gets server-side parameter changes back
        /// through it.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull Params becomes an empty string, which the next step wraps as the single
            // element of the array that is sent, giving { "" }.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] _Params;
            // An array is forwarded unchanged; any other value, including a null reference,
            // becomes the only element of a new array, e.g. 5 becomes { 5 } and null becomes {
            // null }.
            if ((Params is object[]) & !(Params is DBNull))
            {
                _Params = (object[])Params;
            }
            else
            {
                _Params = new object[1];
                _Params[0] = Params;
            }

            try
            {

                var Return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";

                return Return;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry reuses the same _Params, CommandText and OwnerData as the first
                // attempt, on the channel and session that InicializaServer just built.
                InicializaServer();
                var Return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";

                return Return;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                var Return = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";

                return Return;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }


        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] _Data;
            // Only DBNull counts as missing and is replaced by { "" }. Any other value is cast to
            // object[] before the try, so a non-array argument escapes as InvalidCastException
            // instead of a COMException, while a null reference passes through as a null array.
            if (!(Data is DBNull))
            {
                _Data = (object[])Data;
            }
            else
            {
                _Data = new object[1];
                _Data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Retries once on the new channel; if the login or the retry fails, that exception
                // leaves this method without being caught here.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (System.TimeoutException ex)
            {
                // Timeouts are reported and not retried.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }


        public object AS_GetProviderNames()
        {
            try
            {

                // There are no arguments to convert; errors are handled as in AS_DataRequest,
                // including one retry after a dropped connection.
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }


        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {


            try
            {
                // Retries once after a dropped connection and reports a timeout without retrying,
                // like the other read-side provider calls.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }


        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                // Row is passed through unconverted, unlike Data in AS_DataRequest; the contract
                // declares it as object, with object[] as a known type.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }


        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The only provider method that does not reconnect: a dropped connection is
                // reported with the exception's own message, and the channel is left as it is.
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }


        #endregion
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so this input is kept for later reconnects even when the
                // login fails or the cast below throws.
                g_data_in = p_data_in;
                object[] _data_out;
                // A non-array p_data_in throws InvalidCastException here, and the last catch
                // reports it.
                int intRetorna = com.ProgramLogin((object[])p_data_in, out _data_out, out p_txtError);
                p_data_out = _data_out;
                return intRetorna;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Connection and timeout failures return 1 with the exception text rather than
                // throwing, as a failed login that InicializaServer reports.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.TimeoutException ex)
            {
                // As with a dropped connection, the caller gets a boxed 0 in p_data_out instead of
                // an array, so the return value must be checked before the output is used.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the catch-all here reports only the message, without
                // the exception type name.
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrPasoIN;
            // A DBNull input is replaced by { "" } before sending. Anything else is cast to
            // object[] outside the try, so a non-array argument escapes as InvalidCastException.
            if (pDataIN is DBNull)
            {
                arrPasoIN = new object[1];
                arrPasoIN[0] = "";
            }
            else
            {
                arrPasoIN = (object[])pDataIN;
            }

            try
            {
                object[] _result;
                int intRetorna = com.Generic(arrPasoIN, out _result);
                pDataOUT = _result;
                return intRetorna;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Generic never reconnects: both a dropped connection and a timeout are reported
                // as the type name followed directly by Message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // From here on, the methods put two spaces between the type name and the text, and
                // they do not reconnect on failure.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // There is no result, so success is signalled only by the absence of an exception.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _result;
                // The cast is inside the try, so a non-array pArrPrograma is reported as a
                // COMException naming InvalidCastException; the output array is returned to COM as
                // an object.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _result);
                pDataOUT = _result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // DBNull is not replaced here as it is in Generic, so it fails the cast and is
                // reported by the catch-all.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Handled in the same way as GenerarRMT, with no result returned.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects, logs in again and retries once on a communication failure, not on a timeout.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrPasoOUT;
                // A non-array pDataIN throws InvalidCastException here, and the catch-all reports
                // it.
                int intRetorna = com.EjecutarSQL((object[])pDataIN, out arrPasoOUT, out pStError);
                pDataOUT = arrPasoOUT;
                return intRetorna;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The login replay runs before the retry, so if it fails, its COMException is
                // thrown and the statement is not sent a second time.
                InicializaServer();
                object[] arrPasoOUT;
                int intRetorna = com.EjecutarSQL((object[])pDataIN, out arrPasoOUT, out pStError);
                pDataOUT = arrPasoOUT;
                return intRetorna;
            }
            catch (System.TimeoutException ex)
            {
                // The server may already have run the statement, so it is not run again.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        public void Dispose()
        {
            // com is not set to null afterwards, so a later call goes to the closed or aborted
            // channel.
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                // Close on a faulted channel throws, so a faulted channel is aborted; otherwise
                // Close ends the session gracefully.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }

        }
    }
}
