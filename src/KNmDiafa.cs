/*
 * Exposes a COM object that forwards every IAppServer and IDataGateway call to a sessionful WCF
 * channel held in com, turning COM variants into object arrays on the way in. Set_Appserver must
 * run first to build the channel, and ProgramLogin next, because the kept host, port and login
 * input are what InicializaServer replays to reconnect. A FaultException becomes a COMException
 * carrying only the fault text, and other failures become a COMException prefixed with the
 * exception's type name. Some calls reconnect once and repeat on CommunicationException or
 * TimeoutException, while others only report those failures, using the fixed Message text.
 */
using System;
using Midas;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KNmDiafaBD
{
    /// <summary>
    /// AutoDual also exposes the class's own public members to COM as a dual interface next to
    /// IDataGateway and IAppServer, so late-bound callers can reach them by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmDiafaBD.KNmDiafa")]
    [Guid("0ABF5373-2366-4B52-BC89-727B16105F7A")]
    public class KNmDiafa : IDataGateway, IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy channel built by Set_Appserver. Every call goes through it, and on reconnect it is
        /// replaced by a new channel rather than reopened.
        /// </summary>
        private ServiceReference.IKNmDiafaWCF com;
        /// <summary>
        /// Last login input, stored by ProgramLogin so that InicializaServer can replay it after a
        /// reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login. It is not read anywhere else.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of the replayed login. It becomes the COMException message when the replay
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Text added after the exception type name when a timeout or communication failure is
        /// reported instead of retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves com null. Until Set_Appserver runs, each forwarding call fails on the null
        /// channel and ends in its general COMException handler.
        /// </summary>
        public KNmDiafa()
        {
        }

        /// <summary>
        /// Re-login after a lost connection: builds a new channel from the last Set_Appserver
        /// values and replays the last ProgramLogin input. A login result of 1 is raised as a
        /// COMException with the login's error text, so the retry in the caller never runs.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        
        /// <summary>
        /// A null result from the service is returned as DBNull.Value, which COM interop hands to
        /// the caller as a null variant rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {   
                object x = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (x == null)
                    return DBNull.Value;
                else
                    return x;
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Reconnects and logs in again, then repeats the call once with the same
                // arguments. An exception thrown by the repeat is not caught by the handlers below
                // and leaves the method as it is.
                InicializaServer();
                object x = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (x == null)
                    return DBNull.Value;
                else
                    return x;
            }
            catch (TimeoutException ex)
            {
                // A timeout gets the same single reconnect and repeat as a communication failure,
                // with the same null-to-DBNull mapping.
                InicializaServer();
                object x = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (x == null)
                    return DBNull.Value;
                else
                    return x;
            }
            catch (Exception ex)
            {
                // The type name and the message are joined with no separator between them.
                throw new COMException(ex.GetType().FullName + ex.Message);
            } 
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params becomes an empty string, which the next step wraps as the
            // one-element array {""}.
            if (Params is DBNull)
                Params = "";

            object[] _Params;
            // An object array is passed on as it is. Any other value, for example a single integer
            // 5, is sent as the one-element array {5}.
            if (Params is object[] && !(Params is DBNull))
                _Params = (object[])Params;
            else
            {
                _Params = new object[1];
                _Params[0] = Params;
            }

            try
            {
                // The service may change _Params through ref, but that array is never copied back.
                // On success the caller's Params always comes back as an empty string.
                object x = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";//Salida por referencia no deberia ser un objeto
                return x;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Same single reconnect and repeat as in AS_ApplyUpdates, but the result is
                // returned without the null-to-DBNull mapping.
                InicializaServer();
                object x = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";//Salida por referencia no deberia ser un objeto
                return x;
            }
            catch (TimeoutException ex)
            {
                // A timeout is also retried once after reconnecting.
                InicializaServer();
                object x = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";//Salida por referencia no deberia ser un objeto
                return x;   
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] _Data;
            // Data must be DBNull or an object array. The cast runs before the try, so a value of
            // another type fails with an InvalidCastException that is not turned into a
            // COMException here. DBNull is sent as {""}.
            if (!(Data is DBNull))
                _Data = (object[])Data;
            else
            {
                _Data = new object[1];
                _Data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, _Data); 
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Only a communication failure is retried here. A timeout is reported with the
                // type name and Message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _Data);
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
        public object AS_GetProviderNames()
        {
            try
            {
                // Takes no input and needs no conversion. The service's result is returned
                // unchanged.
                return com.AS_GetProviderNames();
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Same single reconnect and repeat. An exception from the repeat reaches the
                // caller unwrapped.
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
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData goes out and comes back through ref, so the caller sees whatever the
                // service puts into it.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Reconnects and repeats once. A timeout is not retried.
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
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row and OwnerData are passed through without any conversion, unlike Data in
                // AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Reconnects and repeats once, as in AS_GetParams.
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
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params is sent as a plain object here, not wrapped into an array as in
                // AS_GetRecords.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No reconnect on a communication failure: it is reported at once with only its
                // own message, and a timeout is reported with Message.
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
        /// Keeps the two values so InicializaServer can rebuild the channel with them after a lost
        /// connection. Each call aborts the old channel and replaces com with a new one.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // The address is stored before the channel is built, so a later InicializaServer
            // reuses it.
            g_host = host;
            g_port = port;

            // The old channel is aborted rather than closed, so even a faulted channel can be
            // dropped without Close throwing.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            com = new ServiceWrapper<ServiceReference.IKNmDiafaWCF>(host, port).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so it is kept for replay even
                // if this attempt fails.
                g_data_in = p_data_in;
                // p_data_in must be an object array. A failed cast goes to the general handler and
                // becomes a COMException carrying only its message.
                object[] _data_in = (object[])p_data_in;
                object[] _data_out;
                // The result is returned unchanged. InicializaServer throws when it equals 1.
                int X = com.ProgramLogin(_data_in, out _data_out, out p_txtError);
                p_data_out = _data_out;
                return X;
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Connection and timeout failures are returned as result 1 with the message in
                // p_txtError, not thrown, so InicializaServer raises them as a failed re-login.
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
        /// Unlike the AS_ methods, this call never reconnects.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _data_in;
            // DBNull is sent as {""}. Any other value must be an object array, and this cast also
            // runs before the try.
            if (pDataIN is DBNull)
            {
                _data_in = new object[1];
                _data_in[0] = "";
            }
            else
            {
                _data_in = (object[])pDataIN;
            }
            
            try
            {
                object[] _data_out;
                // The service fills _data_out, which is handed back to the COM caller as pDataOUT.
                int X = com.Generic(_data_in, out _data_out);
                pDataOUT = _data_out;
                return X;
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Both communication failures and timeouts are reported with the type name and
                // Message, not with the exception's own text.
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
		/// Returns the service's DateTime unchanged. From here to the end, reported failures put
		/// two spaces between the type name and the text.
		/// </summary>
		public DateTime BuscarFechaServidor()
        {
             try
            {
                // No reconnect on any failure: a communication failure or timeout yields the
                // Message text, and any other exception yields its own message.
                return com.BuscarFechaServidor();
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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
		/// Forwards the code string as it is. There is no return value to check, so success is
		/// known only by the absence of an exception.
		/// </summary>
		public void ActualizarSalidas(string pStCodProg)
        {
             try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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
		/// pArrPrograma must be an object array. The cast is inside the try, so a wrong type
		/// becomes a COMException with the type name. The three strings pass through unchanged.
		/// </summary>
		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _pArrPrograma = (object[])pArrPrograma;
                object[] _pDataOUT;
                // pDataOUT is assigned only after the service returns. Every failure path throws,
                // so the out value is never left unset on a normal return.
                com.BuscarPathProgramaArreglo(_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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
		/// The cast happens inside the try. The service's integer result is returned unchanged.
		/// </summary>
		public int GenerarRMT(object pDataIN)
        {
             try
            {
                // A null pDataIN casts to null and is sent as a null array.
                object[] _pDataIN = (object[])pDataIN;
                return com.GenerarRMT(_pDataIN);
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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
		/// Same cast-and-forward pattern as GenerarRMT, with no result.
		/// </summary>
		public void AsignaEmpresa(object pDataIN)
        {
             try
            {
                object[] _pDataIN = (object[])pDataIN;
                com.AsignaEmpresa(_pDataIN);
            }
            catch(System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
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
        /// Reconnects once and repeats on both communication failures and timeouts, casting the
        /// original pDataIN again for the repeat.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] _pDataIN = (object[])pDataIN;
                object[] _pDataOUT;
                // The result and pStError come straight from the service, with no check here.
                int _X = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return _X;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // InicializaServer replaces com, so the repeat goes through the new channel. A
                // failed re-login throws before the repeat is attempted.
                InicializaServer();
                object[] _pDataIN = (object[])pDataIN;
                object[] _pDataOUT;
                int _X = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return _X;
            }
            catch (TimeoutException ex)
            {
                // Timeouts take the same reconnect-and-repeat path as communication failures.
                InicializaServer();
                object[] _pDataIN = (object[])pDataIN;
                object[] _pDataOUT;
                int _X = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return _X;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel must be aborted, because Close on a faulted channel throws. Channels
        /// replaced by Set_Appserver were aborted there.
        /// </summary>
        public void Dispose()
        {
            // Only the current channel is released here. Nothing else is held, so further calls
            // after Dispose go to a closed or aborted channel.
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
