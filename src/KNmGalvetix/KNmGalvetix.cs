/*
 * Relays calls from a COM client to a remote WCF service channel and turns service errors into
 * COMException. Set_Appserver builds the channel and saves the server and service names.
 * ProgramLogin saves its input so that InicializaServer can rebuild the channel and replay the
 * login after a failure. On a CommunicationException every AS_ method except AS_Execute reconnects
 * and retries once, as does EjecutarSQL; AS_ApplyUpdates, AS_GetRecords and EjecutarSQL also do
 * this on a timeout, and the other methods only rethrow. Dispose closes or aborts the channel.
 */
using System;

using System.ServiceModel;
using KNmGalvetixBD.ServiceReference;
using KactusDiscovery;

using System.Runtime.InteropServices;

namespace KNmGalvetixBD
{
    /// <summary>
    /// Registered for COM with an automatically generated dual class interface. The AS_ methods
    /// implement Midas.IAppServer by forwarding each call to the matching service operation.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F47BC773-0E8B-4721-A497-7306A481551E")]
    [ProgId("KNmGalvetixBD.KNmGalvetix")]
    public class KNmGalvetix : IKNmGalvetix, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Service channel created by Set_Appserver and replaced on every reconnect; it is null
        /// until Set_Appserver runs, so any call made earlier fails.
        /// </summary>
        private IGalvetixService com;
        /// <summary>
        /// Inactivity text put into the COMException for communication errors and timeouts that are
        /// not retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Login input saved by ProgramLogin so that InicializaServer can send it again on a new
        /// channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Login output and error text from a replayed login; they are overwritten on each
        /// reconnect and read only when the login result is 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and service names saved by Set_Appserver for rebuilding the channel.
        /// </summary>
        private string g_servidor;
        private string g_servicio;

        /// <summary>
        /// COM creation through the ProgId needs a public parameterless constructor; nothing
        /// connects until Set_Appserver is called.
        /// </summary>
        public KNmGalvetix()
        {

        }

        /// <summary>
        /// Rebuilds the channel from the saved server and service names, then logs in again with
        /// the saved login input, so Set_Appserver and ProgramLogin must both have run first.
        /// ProgramLogin returns 1 when the service reports failure and also when the new channel
        /// has a communication error or times out; this method turns that 1 into a COMException
        /// carrying the error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Sends the update delta to the service. Exceptions thrown by the reconnect or the retry
        /// inside a catch block are not handled by the sibling catch clauses, so they leave the
        /// method as thrown.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object retObj;
            try
            {
                retObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, so the COM caller gets a database
                // null rather than a null reference.
                if (retObj == null) return DBNull.Value;

                else
                    return retObj;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // ahead of that one. A SOAP fault from the service passes through with its own
                // message and no reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // For a dropped or faulted channel, build a new one and log in again, then send
                // the same delta once more.
                InicializaServer();

                retObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (retObj == null) return DBNull.Value;

                else
                    return retObj;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();

                retObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (retObj == null) return DBNull.Value;

                else
                    return retObj;
            }
            catch (Exception ex)
            {
                // Any other exception is reported as its full type name followed directly by its
                // message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Adapts the COM arguments to the service signature, which needs the parameters as
        /// object[]. A null CommandText becomes an empty string, and a Params that is not already
        /// an array becomes the only element of a new array: for example, Params = 7 gives {7}.
        /// </summary>
        public object AS_GetRecords(
string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            //adecuamiento ADO-->ADO.NET
            object[] arrParams;
            if (CommandText == null) CommandText = "";
            // DBNull is first replaced by an empty string, so the wrapping below produces {""}.
            if (Params is DBNull) Params = "";
            if (Params is object[])
                arrParams = (object[])Params;
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            object retObj;

            try
            {
                retObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // The caller's Params is reset to an empty string after the call, so values the
                // service returns through arrParams do not reach the caller.
                Params = "";
                return retObj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Reconnect and log in again, then rerun the query once with the same arguments.
                InicializaServer();

                retObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return retObj;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                retObj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return retObj;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Data must be an object[] unless it is DBNull. The cast runs before the try, so any other
        /// type raises InvalidCastException directly rather than a COMException. DBNull becomes the
        /// one-element array {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrParams;

            if (!(Data is DBNull))
                arrParams = (object[])Data;
            else
            {
                arrParams = new object[1];
                arrParams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrParams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Only communication errors reconnect and retry; a timeout is reported with the
                // inactivity text instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrParams);
            }
            catch (TimeoutException ex)
            {
                // The type name and the inactivity text are joined with no space between them.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Follows the AS_DataRequest pattern: a single reconnect-and-retry on communication
        /// errors, and the inactivity text on timeouts.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// OwnerData passes by reference in both directions, so the caller sees what the service
        /// wrote into it.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Same error handling as AS_GetParams; Row is passed to the service unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Unlike the other AS_ methods, it never reconnects: a communication error's message goes
        /// straight to the COM caller. Params and OwnerData come back by reference as the service
        /// left them.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Saves the login input before the call, even if the call then fails, so InicializaServer
        /// can replay it later. On a communication error or timeout it does not throw; it returns
        /// 1, with the exception message in p_txtError and 0 in p_data_out.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] arrayTemporalSalida;
                // The service fills a typed object[], which is then copied to the object out
                // parameter, because an out argument must match the parameter type exactly. A
                // p_data_in that is not an object[] fails this cast and is reported as a
                // COMException through the last catch.
                int retorno = com.ProgramLogin((object[])p_data_in, out arrayTemporalSalida, out p_txtError);
                p_data_out = arrayTemporalSalida;
                return retorno;
            }


            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;


            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as {""}; any other input must be object[]. That cast runs before
        /// the try, so a wrong type escapes as InvalidCastException. Communication errors and
        /// timeouts are not retried, and both carry the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrayTemporal;

            if (pDataIN is DBNull)
            {
                arrayTemporal = new object[1];
                arrayTemporal[0] = "";
            }
            else
            {
                arrayTemporal = (object[])pDataIN;
            }
            try
            {
                object[] arrayTemporalSalida;
                int retorno = com.Generic(arrayTemporal, out arrayTemporalSalida);
                pDataOUT = arrayTemporalSalida;
                return retorno;
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's date unchanged. This method and the four after it never reconnect,
        /// and they join the type name and the message with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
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
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]. A wrong type fails the cast inside the try and comes
        /// back as a COMException that names InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrayTemporalSalida;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrayTemporalSalida);
                pDataOUT = arrayTemporalSalida;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged, with no retry on any error.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns nothing; the input must be an object[], and errors are converted as in the
        /// methods above.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, it reconnects and retries once on both communication errors and
        /// timeouts. The input is cast again for the retry, and pStError comes from the call that
        /// completes.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            int retorno;
            object[] arrayTemporalSalida;

            try
            {
                retorno = com.EjecutarSQL((object[])pDataIN, out arrayTemporalSalida, out pStError);
                pDataOUT = arrayTemporalSalida;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                retorno = com.EjecutarSQL((object[])pDataIN, out arrayTemporalSalida, out pStError);
                pDataOUT = arrayTemporalSalida;
                return retorno;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();

                retorno = com.EjecutarSQL((object[])pDataIN, out arrayTemporalSalida, out pStError);
                pDataOUT = arrayTemporalSalida;
                return retorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Every other method depends on this one, since com is null until it runs. It saves the
        /// names so InicializaServer can later build a fresh channel with the same values, and each
        /// call replaces com with a new channel from ServiceWrapper.
        /// </summary>
        public void Set_Appserver(string servidor, string servicio)
        {
            g_servidor = servidor;
            g_servicio = servicio;

            com = new ServiceWrapper<IGalvetixService>(servidor, servicio).Channel;

        }

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Does nothing if Set_Appserver never ran. A faulted channel is aborted, because Close on
        /// a faulted WCF channel throws; any other state gets a normal Close.
        /// </summary>
        public void Dispose()
        {

            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

    }
}
