/*
 * Acts as a COM-visible client that passes each call from a COM caller to a remote WCF service
 * over a session channel and turns service errors into COMException. Set_Appserver builds the
 * channel, and ProgramLogin opens the session. Both record their inputs in fields so that
 * InicializaServer can rebuild the channel and log in again after the connection is lost. The AS_
 * methods, EjecutarSQL and the other wrappers share one pattern: shape the variant argument into
 * an object array, call the channel, and map each failure kind to a COMException. Several of them
 * reconnect and send the call once more instead. Dispose ends the channel, closing it or aborting
 * it depending on its state.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Runtime.InteropServices;
//Agregados de WCF
using System.ServiceModel; //Clases de WCF
using System.ServiceModel.Description; //Uso para descripción de endpoint
using System.Net.NetworkInformation; //Para obtener NetbiosName y MacAddress
using System.Net; //Para obtener la IP de la maquina cliente
using KactusDiscovery;

namespace KNmNondaBD
{
    /// <summary>
    /// COM clients bind to these members through this interface identifier, so it has to stay fixed
    /// for clients that are already built against it.
    /// </summary>
    [Guid("D7928346-DB79-4F81-9CAE-97207EE9A4D9")]
    [ComVisible(true)]
    public interface IKNmNonda
    {

        void Set_Appserver(string host, string port);
        //Generico
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes the class members to both early- and late-bound COM callers, and the ProgId
    /// lets scripts create the object by name. Every IKNmNonda and AS_ member here is a thin
    /// wrapper around one call on the current channel.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmNondaBD.KNmNonda")]
    [Guid("3D380060-2D68-4BE1-A779-D5856F14A5FA")]
    public class KNmNonda : IKNmNonda, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// This fixed notice is shown in place of the transport's own text when a timeout or lost
        /// connection is reported. It is appended directly to the exception type name, with two
        /// spaces between them in some methods and none in others.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The current service channel is null until Set_Appserver runs. A wrapper whose channel
        /// call sits inside its try meets that null as a NullReferenceException and reports it as a
        /// COMException through its general handler.
        /// </summary>
        private ServiceReference.IKNmNondaWCF com;
        /// <summary>
        /// This holds the login input from the last ProgramLogin call, and InicializaServer replays
        /// it unchanged on every reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These receive the output and error text of the reconnect login. g_Txterror becomes the
        /// COMException message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The endpoint given to Set_Appserver is kept so that InicializaServer can rebuild the
        /// channel against the same host and port.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// COM activation needs a public parameterless constructor. No channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public KNmNonda() { }

        /// <summary>
        /// This method rebuilds the channel and replays the stored login, so it relies on
        /// Set_Appserver and ProgramLogin having run before. A login result of 1 stops the retry
        /// with the server's error text. A result of 0 lets the caller go on to resend its request.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// The two values are kept so InicializaServer can rebuild an identical channel later; each
        /// call aborts the previous channel, often faulted, and replaces it.
        /// </summary>
        public void Set_Appserver(String host, String port)
        {
            g_host = host;
            g_port = port;
            // The new channel is created before the old one is aborted. The field therefore
            // changes only after a replacement exists.
            var smartClient = new ServiceWrapper<ServiceReference.IKNmNondaWCF>(host, port);
            if (com != null) ((IClientChannel)com).Abort();
            com = smartClient.Channel;
        }

        public object AS_ApplyUpdates(string ProviderName, object
                Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull because the COM side expects a variant, and every
                // path of this method that returns keeps that mapping.
                if (result == null) { return System.DBNull.Value; } else { return result; }
            }
            catch (FaultException WCFEX)
            {
                // The fault handler comes first because FaultException derives from
                // CommunicationException. Placed after the broader handler, it would not compile,
                // and service faults would be handled as lost connections.
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                // After a lost connection the session is rebuilt and the same delta is sent once
                // more, so the out and ref values come from the second call. An exception from the
                // resent call is not caught by the sibling handlers and reaches the COM caller
                // unchanged.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) { return System.DBNull.Value; } else { return result; }
            }
            catch (TimeoutException ex)
            {
                // A timeout does not show whether the server applied the delta, so it is not sent
                // again: the session is rebuilt for the next call and the caller is told.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other exception is reported with its type name put directly before its
                // message. For example, an InvalidCastException yields
                // "System.InvalidCastException" followed by the text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int
                    RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // A null command text is sent as an empty string.
            if (CommandText == null) { CommandText = ""; }
            // A DBNull parameter becomes an empty string, so the wrapping below turns it into a
            // one-element array [""] rather than sending DBNull to the service.
            if (Params is System.DBNull)
                Params = "";
            // This shapes the contract's object[] parameter list. An array passes through as it
            // is, and any single value is wrapped, so 5 becomes [5] and "" becomes [""].
            object[] parInt;
            if (!(Params is System.DBNull) && (Params is object[]))
                parInt = (object[])Params;
            else
            {
                parInt = new object[1];
                parInt[0] = Params;
            }

            try
            {
                // parInt is passed by reference, so the service can rewrite it, and the resent
                // calls below reuse whatever it holds at that point.
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parInt, ref OwnerData);
                // On success the caller's Params comes back as an empty string, whatever the
                // service wrote into parInt.
                Params = "";
                return result;

            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parInt, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException ex)
            {
                // Unlike the update methods, a timeout here reconnects and sends the same read a
                // second time.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parInt, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parInt;
            // The cast runs before the try. A Data value that is neither DBNull nor an object
            // array therefore surfaces as an InvalidCastException and not as a COMException.
            if (!(Data is System.DBNull))
                parInt = (object[])Data;
            else
            {
                // A DBNull request becomes the one-element array [""].
                parInt = new object[1];
                parInt[0] = "";//no se debe mandar null por el wcf
            }
            try
            {
                return com.AS_DataRequest(ProviderName, parInt);
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                // After a lost connection the request is sent once more on a fresh session.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parInt);
            }
            catch (TimeoutException ex)
            {
                // A timeout here is reported without rebuilding the channel, so the next call uses
                // the same channel.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                // The provider-name query is retried once on a new session after a lost
                // connection.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                // The same single reconnect-and-retry applies here, and OwnerData is rewritten by
                // the second call.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_RowRequest(string ProviderName, object Row, int
                    RequestType, ref object OwnerData)
        {
            try
            {
                // Row is passed as it is, without the array shaping that AS_GetRecords and
                // AS_DataRequest apply.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }


        }

        public void AS_Execute(string ProviderName, string CommandText, ref object
                Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                // AS_Execute does not reconnect. A lost connection is reported with the
                // transport's own message.
                throw new System.Runtime.InteropServices.COMException(WCFCM.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// The return value is the service's login code. InicializaServer treats 1 as a failed
        /// login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // The input is stored before the cast, so even a call that fails here replaces
                // what later reconnects will replay.
                g_data_in = p_data_in;
                object[] awsParametros = (object[])p_data_in;
                object[] awsParametrosSalida;
                int loginResult = com.ProgramLogin(awsParametros, out awsParametrosSalida, out p_txtError);
                p_data_out = awsParametrosSalida;
                return loginResult;
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                // A lost connection or timeout does not throw here. It returns 0, leaves 0 in the
                // output, and puts the transport message in the error text. Because
                // InicializaServer checks only for 1, a reconnect goes on to the resent call in
                // these cases.
                p_data_out = 0;
                p_txtError = WCFCM.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;

            }
            catch (Exception ex)
            {
                // Other failures, such as an input that is not an object array, are reported with
                // their message only and without the type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parInt;
            // As in AS_DataRequest, this cast runs outside the try, and DBNull is sent as [""].
            if (!(pDataIN is System.DBNull))
                parInt = (object[])pDataIN;
            else
            {
                parInt = new object[1];
                parInt[0] = "";//parInt no se debe mandar null por el wcf
            }
            try
            {
                object[] awsParametrosSalida;
                int iReturn = com.Generic(parInt, out awsParametrosSalida);
                pDataOUT = awsParametrosSalida;
                return iReturn;
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                // Generic does not reconnect. A lost connection is reported as the type name
                // followed by the inactivity notice.
                throw new System.Runtime.InteropServices.COMException(WCFCM.GetType().FullName + Message);

            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The date and time come from the service. None of the failure kinds is retried.
                return com.BuscarFechaServidor();
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                throw new System.Runtime.InteropServices.COMException(WCFCM.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Each failure kind becomes a COMException, and nothing is resent.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                throw new System.Runtime.InteropServices.COMException(WCFCM.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] awsParametrosSalida;
                // This cast is inside the try, so a non-array argument becomes a COMException
                // through the general handler.
                object[] awsParametros = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(awsParametros, pStParams, pStTipUsua, pStCodUsua, out awsParametrosSalida);
                pDataOUT = awsParametrosSalida;
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                throw new System.Runtime.InteropServices.COMException(WCFCM.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The numeric result of the service is returned unchanged.
                object[] awsParametros = (object[])pDataIN;
                return com.GenerarRMT(awsParametros);
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                throw new System.Runtime.InteropServices.COMException(WCFCM.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] awsParametros = (object[])pDataIN;
                // The array is passed to the service as it is, with no DBNull replacement.
                com.AsignaEmpresa(awsParametros);
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                throw new System.Runtime.InteropServices.COMException(WCFCM.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        public   int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] awsParametros = (object[])pDataIN;
                object[] awsParametrosSalida;
                // The error text and output array come straight from the service. Only the return
                // code reports the outcome, and it is not checked here.
                int iReturn = com.EjecutarSQL(awsParametros, out awsParametrosSalida, out pStError);
                pDataOUT = awsParametrosSalida;
                return iReturn;
            }
            catch (FaultException WCFEX)
            {
                throw new System.Runtime.InteropServices.COMException(WCFEX.Message);
            }
            catch (CommunicationException WCFCM)
            {
                // After a lost connection the session is rebuilt and the statement is sent a
                // second time. The cast is repeated because the locals of the try are out of scope
                // here.
                InicializaServer();
                object[] awsParametros = (object[])pDataIN;
                object[] awsParametrosSalida;
                int iReturn = com.EjecutarSQL(awsParametros, out awsParametrosSalida, out pStError);
                pDataOUT = awsParametrosSalida;
                return iReturn;
            }
            catch (TimeoutException ex)
            {
                // A timeout does not show whether the statement ran on the server, so it is not
                // sent again: the session is rebuilt for the next call and the caller is told.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        
        /// <summary>
        /// Nothing happens when no channel was ever created.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel cannot be closed gracefully, so it is aborted. A channel in
                // any other state gets a normal Close.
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
