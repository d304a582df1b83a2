/*
 * Lets COM clients call a WCF session service. Set_Appserver builds the channel proxy, and every
 * other public method casts its variant arguments to the contract's types, forwards the call, and
 * turns errors into COMException. For some operations a CommunicationException or TimeoutException
 * triggers InicializaServer, which rebuilds the channel and replays the last ProgramLogin input
 * before retrying the call once. Other operations report the failure, often with the inactivity
 * message. Set_Appserver must therefore come before any call, and ProgramLogin supplies the input
 * that reconnection replays. Dispose releases only the current channel.
 */
using System;
using KactusDiscovery;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmDnprcBD.ServiceReference;

namespace KNmDnprcBD
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("FFFC74A1-D2D4-4E6A-8066-15C9EB19A205")]
    [ProgId("KNmDnprcBD.KNmDnprc")]
    [ComVisible(true)]
    public class KNmDnprc : IAppServerBridge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy shared by every method. It stays null until Set_Appserver runs, and each
        /// reconnection replaces it.
        /// </summary>
        private IKNmDnprcWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin. InicializaServer replays it to open a fresh session
        /// on a new channel.
        /// </summary>
        private object g_data_in = null;
        private object g_data_out = null;
        /// <summary>
        /// Holds the error text from a replayed login, which becomes the COMException message when
        /// the replay returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Address and service name are kept so that InicializaServer can rebuild the channel
        /// without the caller supplying them again.
        /// </summary>
        private string g_direccion;
        private string g_servicio;
        /// <summary>
        /// Appended directly after the exception's type name when a transport failure is reported
        /// instead of retried.
        /// </summary>
        private string g_MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmDnprc()
        {
        }

        /// <summary>
        /// Reconnects after a transport failure. It builds a new channel from the stored address,
        /// then logs in again with the stored input. ProgramLogin returns 1 instead of throwing
        /// when the transport fails, so a reconnect that cannot reach the server ends in a
        /// COMException here. The caller then makes only its single retry on success.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_direccion, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string direccion, string servicio)
        {
            g_direccion = direccion; g_servicio = servicio;
            // A new proxy replaces com on every call, so the address and service can be switched
            // between calls.
            com = new ServiceWrapper<IKNmDnprcWCF>(direccion, servicio).Channel;
        }

        #region ( IAppServer )
        /// <summary>
        /// Retries once after reconnecting on transport errors. An exception thrown by the retry
        /// inside a catch block is not handled by the sibling clauses, so it leaves the method as
        /// is.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value so that the COM caller receives a
                // variant rather than a null reference.
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException. This clause sits first, so
                // faults reported by the server surface directly and are never retried.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (Exception ex)
            {
                // The type's full name is prefixed with no separator, for example
                // "System.InvalidCastException" followed directly by the message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e) { }

        /// <summary>
        /// Normalises COM arguments for the contract, which wants an array. A null CommandText
        /// becomes "", and a DBNull Params becomes "" and then {""}. Any other non-array value is
        /// wrapped in a one-element array, so Params = 5 is sent as {5}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            object[] p_params;
            if (Params is object[]) p_params = (object[])Params;
            else { p_params = new object[1]; p_params[0] = Params; }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_params, ref OwnerData);
                // Params is handed back as an empty string, not as the array the service wrote
                // into p_params.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as {""}. Any other value is cast to object[] before the try block, so a
        /// non-array value throws InvalidCastException without being converted to COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] p1;
            if (!(Data is DBNull)) p1 = (object[])Data;
            else { p1 = new object[1]; p1[0] = ""; }
            try
            {
                return com.AS_DataRequest(ProviderName, p1);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, p1);
            }
            catch (System.TimeoutException ex)
            {
                // Here only communication errors are retried. A timeout is reported with the
                // inactivity message.
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same pattern as AS_DataRequest: reconnect and retry once on
        /// CommunicationException, and report a timeout as inactivity.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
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
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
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
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Not retried for any error. A communication failure surfaces with its own message, not
        /// the inactivity text.
        /// </summary>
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
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region Métodos WCF

        /// <summary>
        /// The input is stored before the call, even if the login later fails, so that a later
        /// reconnection replays exactly this data. A transport failure does not throw. It returns 1
        /// with p_data_out set to a boxed 0 and the exception text in p_txtError, and
        /// InicializaServer depends on that return code. Because the cast to object[] is inside the
        /// try block, a wrong input type ends in a COMException carrying only the message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] p_in = (object[])p_data_in;
                object[] p_out;
                int result = com.ProgramLogin(p_in, out p_out, out p_txtError);
                p_data_out = p_out;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.TimeoutException ex)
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
        /// DBNull input is sent as {""}, as in AS_DataRequest. Transport failures are never retried
        /// here; both kinds are reported with the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] p1;
            if( pDataIN is DBNull) { p1 = new object[1]; p1[0] = "";}
            else p1 = (object[])pDataIN;
            try
            {
                object[] p_out;
                int result = com.Generic(p1, out p_out);
                pDataOUT = p_out;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// From here on, messages separate the type name from the text with two spaces. None of
        /// these methods retries on transport errors.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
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
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma is inside the try block, so a non-array argument becomes a
        /// COMException headed by InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,out object pDataOUT)
        {
            try
            {
                object[] p_out;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out p_out);
                pDataOUT = p_out;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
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
                // The service's integer result is passed back unchanged. The cast sits inside the
                // try block.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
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
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after reconnecting on both communication errors and timeouts. Each branch
        /// re-casts pDataIN, because variables declared in the try block are out of scope in a
        /// catch block.
        /// </summary>
        public int EjecutarSQL(object pDataIN,out object pDataOUT, out string pStError)
        {
            try
            {
                object[] p_in = (object[])pDataIN;
                object[] p_out;
                int result = com.EjecutarSQL(p_in, out p_out, out pStError);
                pDataOUT = p_out;
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                object[] p_in = (object[])pDataIN;
                object[] p_out;
                int result = com.EjecutarSQL(p_in, out p_out, out pStError);
                pDataOUT = p_out;
                return result;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();
                object[] p_in = (object[])pDataIN;
                object[] p_out;
                int result = com.EjecutarSQL(p_in, out p_out, out pStError);
                pDataOUT = p_out;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        #endregion

        /// <summary>
        /// A faulted channel is aborted, because Close on a faulted WCF channel throws. Otherwise
        /// Close ends the session in order. Only the channel currently in com is released.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
