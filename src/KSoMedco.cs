/*
 * Exposes a COM object that forwards each call to a WCF service through the IKSoMedcoWCF channel
 * held in com. A client first calls Set_Appserver to build the channel from a server and port,
 * then ProgramLogin. Both calls remember their inputs, so InicializaServer can rebuild the channel
 * and log in again later. Each method converts COM variants such as DBNull and variant arrays into
 * the contract's types, makes the call, and turns service faults and other exceptions into
 * COMException. On a CommunicationException, and in a few methods also on a TimeoutException, some
 * methods reconnect through InicializaServer and retry the call once; the rest report the session
 * as expired.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KSoMedcoBD.ServiceReference;


namespace KSoMedcoBD
{
    /// <summary>
    /// COM-visible contract for the operations outside IAppServer; the fixed Guid gives the
    /// interface a stable identity for COM registration.
    /// </summary>
    [ComVisible(true)]
    [Guid("2F06F353-5C8D-4666-9676-8B2BC04BC920")]
    public interface IKSoMedco
    {
         /// <summary>
         /// Must be called before any other member, because it builds the channel that every other
         /// method uses.
         /// </summary>
         void Set_Appserver(string pStServidor, string pStPuerto);
         /// <summary>
         /// Returns the service's status code; InicializaServer treats any nonzero value as a
         /// failed login and throws with p_txtError.
         /// </summary>
         int ProgramLogin(object p_data_in,out object p_data_out, out string p_txtError);
         int Generic(object pDataIN, out object pDataOUT);
         DateTime BuscarFechaServidor();
         void ActualizarSalidas(string pStCodProg);

         void BuscarPathProgramaArreglo(object pArrPrograma, 
                                        String pStParams,
                                        String pStTipUsua,
                                        string pStCodUsua,
                                        out object pDataOUT);
         /// <summary>
         /// Returns the service's integer result; pDataIN must be a variant array.
         /// </summary>
         int GenerarRMT(object pDataIN);
         void AsignaEmpresa(object pDataIN);
         /// <summary>
         /// Returns the service's status code, with any error text from the service in pStError.
         /// </summary>
         int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }




    /// <summary>
    /// AutoDual exposes the public members to both early- and late-bound COM callers, and the
    /// ProgId lets scripts create the object by name. The service contract requires a session, so a
    /// new channel needs a new login; this is why reconnecting always replays ProgramLogin.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KSoMedcoBD.KSoMedco")]
    [Guid("A4C39378-0CE8-4AF9-80BF-28C19666DA84")]
    public class KSoMedco : IKSoMedco, IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed Spanish text telling the user the inactivity time was exceeded and asking them to
        /// log in again. Several handlers append it to the exception type name in place of the
        /// exception's own message.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Service channel, null until Set_Appserver runs and replaced each time it runs.
        /// </summary>
        private IKSoMedcoWCF com;


        /// <summary>
        /// Last login input and its outputs, kept so InicializaServer can repeat the login after
        /// the channel is rebuilt.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused to rebuild the channel.
        /// </summary>
        String g_Servidor;
        String g_Puerto;


        /// <summary>
        /// Leaves com null, so Set_Appserver must run first; otherwise the null reference inside a
        /// service method surfaces as a COMException from the catch-all handler.
        /// </summary>
        public KSoMedco()
        {
          
        }

        /// <summary>
        /// Rebuilds the channel from the stored server and port, then logs in again with the stored
        /// input. A nonzero login result throws COMException with the service's error text, and
        /// that aborts the caller's retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);
            // ProgramLogin stores the same input back into g_data_in and fills g_data_out and
            // g_Txterror.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
                throw new COMException(g_Txterror);
        }



        /// <summary>
        /// Forwards a delta to the service. A null result becomes DBNull.Value, so the COM client
        /// receives a Null variant rather than Empty.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // The FaultException handler must stay ahead of CommunicationException because
            // FaultException derives from it; reversing them would turn service faults into
            // reconnect attempts.
            try
            {
                object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (response == null)
                    return System.DBNull.Value;

                return response;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The retry runs inside the catch block, so if reconnecting or the second call
                // fails, that exception reaches the COM caller without passing through the
                // handlers below.
                InicializaServer();
                object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (response == null)
                    return System.DBNull.Value;

                return response;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (response == null)
                    return System.DBNull.Value;

                return response;
            }
            catch (Exception ex)
            {
                // Unexpected exceptions carry their type name followed directly by the message,
                // with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }
        /// <summary>
        /// Normalises the COM arguments before the call, because the contract takes a non-null
        /// command text and an object array of parameters.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object response;
            object[] arr;

            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // A Null variant becomes an empty string, which the next step wraps, so the service
            // receives [""].
            if (Params is System.DBNull)
                Params = "";

            if (Params is object[] && !(Params is System.DBNull))
                arr = ((object[])Params);
            else
            {
                // A scalar parameter, for example 5, is wrapped as the one-element array [5].
                arr = new object[1];
                arr[0] = Params;
            }
            
            try
            {
                response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                // After each successful call the caller's Params comes back as an empty string.
                Params = "";

                return response;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";
                return response;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arr, ref OwnerData);
                Params = "";
                return response;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        
        }
        /// <summary>
        /// Data must be a variant array or Null, and Null becomes [""]. Any other type fails the
        /// cast before the try, so it escapes the handlers below as an InvalidCastException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arr;

            if (!(Data is System.DBNull))
                arr = ((object[])Data);
            else
            {
                arr = new object[1];
                arr[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arr);

                
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {

                // Only a CommunicationException triggers a reconnect here; a timeout is reported
                // as an expired session.
                InicializaServer();
                return com.AS_DataRequest(ProviderName,arr);
            }
            catch (TimeoutException ex)
            {
                // The text is the exception type name followed by the fixed inactivity message,
                // not the timeout's own message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Follows the same pattern as AS_DataRequest: one reconnect and retry on communication
        /// errors, and the session-expired text on timeout.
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
            catch (CommunicationException e)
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
        /// Passes OwnerData by reference so any value the service writes back reaches the COM
        /// caller; reconnect rules match AS_DataRequest.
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
            catch (CommunicationException e)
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
        /// Row is forwarded as given with no variant conversion; reconnect rules match
        /// AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                object response = com.AS_RowRequest(ProviderName, Row, RequestType,ref OwnerData);

                return response;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message );
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
 
        }
        /// <summary>
        /// Unlike the other AS_ methods, a communication error is not retried; only its message is
        /// passed on.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName,CommandText, ref Params, ref OwnerData);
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
        /// Stores the input before anything else, so InicializaServer can later replay this exact
        /// login. The input must be a variant array, and because the cast is inside the try, a
        /// wrong type is reported as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in,out object p_data_out, out string p_txtError)
        {
            try
            {
                
                g_data_in = p_data_in;
                object[] arrData_in = (object[])p_data_in;
                object[] arrData_out;
                // The service's output array is copied into the COM out parameter only after the
                // call returns.
                int outValue = com.ProgramLogin(arrData_in, out arrData_out, out p_txtError);
                p_data_out = arrData_out;

                
                return outValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                if (((IClientChannel)com).State != CommunicationState.Opened)
                {
                    
                    throw new COMException(ex.Message);
                }
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                // A timeout returns -1 with the message in p_txtError and 0 in p_data_out, so it
                // reads as a failed login and a replay in InicializaServer throws there.
                p_data_out=0;
                p_txtError = ex.Message;
                return -1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
 
        }
        /// <summary>
        /// Null input is sent as [""]; any other input must be a variant array. No reconnect is
        /// attempted, and communication errors and timeouts both report the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arr;

            if (pDataIN is System.DBNull)
            {
                arr = new object[1];
                arr[0] = "";
            }
            else
                arr = (object[])pDataIN;

            try
            {
                object[] lArrOut;
                int value = com.Generic(arr, out lArrOut);

                pDataOUT = lArrOut;
                
                return value;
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
        /// Returns the service's date as received. Errors from here on are reported with two spaces
        /// between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                DateTime ld_fecha = com.BuscarFechaServidor();

                return ld_fecha;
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
        /// Sends the program code to the service. Like every method after it except EjecutarSQL, it
        /// never reconnects and reports communication errors and timeouts with the inactivity
        /// message.
        /// </summary>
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
        /// pArrPrograma must be a variant array; the array the service returns is passed back as
        /// pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma,
                                            String pStParams,
                                            String pStTipUsua,
                                            string pStCodUsua,
                                            out object pDataOUT)
        {
            try
            {
                object[] lArrPrograma = (object[])pArrPrograma;
                object[] lArrOut;
                com.BuscarPathProgramaArreglo(lArrPrograma, pStParams, pStTipUsua, pStCodUsua, out lArrOut);

                pDataOUT = lArrOut;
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
        /// The input must be a variant array; a wrong type is reported with the
        /// InvalidCastException type name and message.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {

                object[] lArrOut = (object[])pDataIN;
                int lRespuesta = com.GenerarRMT(lArrOut);
                return lRespuesta;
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
        /// Forwards the variant array to the service with no result; errors follow the same
        /// no-retry reporting.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {

                object[] lArrOut = (object[])pDataIN;
                com.AsignaEmpresa(lArrOut);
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
        /// The only method outside the AS_ group that reconnects: both communication errors and
        /// timeouts rebuild the session and retry once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] lArrIN;
            object[] lArrOut;
            int lValue;

            try
            {

                lArrIN = (object[])pDataIN;

                lValue = com.EjecutarSQL(lArrIN, out lArrOut, out pStError);


                pDataOUT = lArrOut;
                return lValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                InicializaServer();
                // The input is cast again because the compiler does not treat lArrIN as definitely
                // assigned in a catch block, since the cast inside the try may have thrown.
                lArrIN = (object[])pDataIN;
                int value = com.EjecutarSQL(lArrIN, out lArrOut, out pStError);
                pDataOUT = lArrOut;
                return value;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                lArrIN = (object[])pDataIN;
                int value = com.EjecutarSQL(lArrIN, out lArrOut, out pStError);
                pDataOUT = lArrOut;
                return value;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
  

        /// <summary>
        /// Stores the server and port before building the channel, so InicializaServer later
        /// reconnects to the same place.
        /// </summary>
        public void Set_Appserver(String pStServidor, String pStPuerto)
        {
            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;
           
            // the channel being replaced is aborted so its session is not left open
            if (com != null)
                ((IClientChannel)com).Abort();
            // create a discovery-enabled channel
            com = new KactusDiscovery.ServiceWrapper<IKSoMedcoWCF>(pStServidor, pStPuerto).Channel;
        }
        private void OnChannelFaulted(Object sender, EventArgs e)
        {
        }
        /// <summary>
        /// A faulted channel is aborted because calling Close on a channel in the Faulted state
        /// throws; otherwise Close ends the session normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
        
    }
}
