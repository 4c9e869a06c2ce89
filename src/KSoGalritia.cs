/*
 * Exposes a WCF session service to COM callers: each public method casts its COM arguments to the
 * object[] shapes the service contract expects, calls the matching operation on one shared
 * channel, and turns every exception into a COMException. Set_Appserver must run first, because it
 * builds the channel and records the server and service values. ProgramLogin also records its
 * input. Together these let InicializaServer rebuild the channel and replay the login, which the
 * six provider methods other than AS_Execute do once after a CommunicationException before
 * retrying their call a single time. The remaining methods report communication errors without
 * retrying, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;

namespace KSoGalritiaBD
{
    /// <summary>
    /// The array arguments are typed object so COM variants can carry them; the class casts them to
    /// object[] before calling the service.
    /// </summary>
    [ComVisible(true)]
    [Guid("D1CC154C-0100-4FBC-97C4-AE78255FB027")]
    public interface IKSoGalritia
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes this class's public members to COM, including the IAppServer methods, which
    /// are not on IKSoGalritia.
    /// </summary>
    [ComVisible(true)]
    [Guid("69460608-B8CF-4E8D-AA78-37DAC7D944D2")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KSoGalritiaBD.KSoGalritia")]
    public class KSoGalritia : IKSoGalritia, IAppServer, IDisposable
    {
        /// <summary>
        /// g_data_in keeps the most recent ProgramLogin input so InicializaServer can send it
        /// again. g_data_out and g_Txterror only receive the outputs of that replayed login.
        /// </summary>
        private object g_data_in,g_data_out;
        private string g_Txterror;
        /// <summary>
        /// g_servidor and g_servicio keep the last Set_Appserver arguments and are read only by
        /// InicializaServer.
        /// </summary>
        private string g_servidor;
        private string g_servicio;

        /// <summary>
        /// This text is appended to the type name on every TimeoutException, and on
        /// CommunicationException in Generic and the methods after it. The original exception
        /// message is dropped in those cases.
        /// </summary>
        private string  Message="El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// This is null until Set_Appserver runs. The code casts it to IClientChannel to read its
        /// state and to abort or close it.
        /// </summary>
        private ServiceReference.IKSoGalritiaWCF com;

        /// <summary>
        /// Nothing is connected here. Until Set_Appserver runs, any service call dereferences a
        /// null channel, and the general catch of that method wraps the resulting
        /// NullReferenceException in a COMException.
        /// </summary>
        public KSoGalritia()
        {
        }


        /// <summary>
        /// A new channel starts a new service session, so the saved login input is sent again
        /// before the caller's operation is retried. This depends on Set_Appserver and ProgramLogin
        /// having run earlier on this instance.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
             // ProgramLogin returns zero on success, so any other code is treated as a failed
             // reconnect. This COMException is raised inside the caller's catch block, so it
             // reaches the COM caller as is.
             throw new COMException(g_Txterror);
            }
        }

        #region Métodos exportados al COM

        /// <summary>
        /// The values are kept so InicializaServer can rebuild an identical channel after a
        /// communication failure. Each call aborts the previous channel before replacing it.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_servidor = valueA;
            g_servicio = valueB;
            // Abort drops the old channel at once without the close handshake, so a faulted
            // channel is discarded here without throwing.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<ServiceReference.IKSoGalritiaWCF>(valueA, valueB).Channel;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = com.AS_ApplyUpdates(ProviderName,Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply becomes DBNull.Value, which COM interop marshals as a Null variant
                // rather than Empty.
                return result == null ? DBNull.Value : result;
                
            }
            catch (FaultException ff)
            {
                // Service faults pass on only their message, with no type-name prefix.
                throw new COMException(ff.Message);

            }
            catch (CommunicationException)
            {
                // The retry happens inside the catch block. If the reconnect or the second call
                // fails, that exception escapes unwrapped, because sibling catch clauses do not
                // catch it.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (System.TimeoutException tt)
            {
                // The caller sees the exception type name and the inactivity text, not the
                // timeout's own message.
                throw new COMException(tt.GetType().FullName + "  " + Message);
            }
            catch (System.Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object result;
            // The service contract takes an object[] for Params and a string for CommandText, so
            // null text and DBNull parameters are first normalized to empty strings.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull) 
                Params = "";
            object[] paramsP;
            // An array is passed through unchanged, and any other value is wrapped in a
            // one-element array. For example, DBNull becomes "" and then [""], and the value 5
            // becomes [5].
            if (Params is object[] && !(Params is DBNull)) 
                paramsP = (object[])Params;
            else
            {
                paramsP = new object[1];
                paramsP[0] = Params;
            }
            
            try
            {
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsP, ref OwnerData);
                // The caller's Params always comes back as an empty string. Whatever the service
                // writes into paramsP stays in this method.
                Params = "";
                return result;
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                // The retry reuses paramsP and the current OwnerData as they stand after the
                // failed attempt.
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramsP, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] datos;
            // This cast runs before the try block. A value that is not an array therefore reaches
            // the caller as InvalidCastException instead of COMException, and a null Data is
            // passed on as a null array.
            if (!(Data is DBNull)) 
                datos = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string, so the service
                // never receives DBNull.
                datos = new object[1];
                datos[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (System.TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + Message);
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
                // This follows the same reconnect-and-retry-once pattern as the other provider
                // calls, just without arguments.
                return com.AS_GetProviderNames();
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + Message);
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
                // OwnerData is ref on both sides, so the service's updated value flows back to the
                // COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + Message);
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
                // Row is passed as plain object, without the array normalization that
                // AS_DataRequest applies.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other provider methods, a CommunicationException here is not retried. Its own
        /// message is passed to the caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                 com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
        }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (System.TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The input is stored before the call, so even a failed login replaces what
        /// InicializaServer will replay. InicializaServer calls this method itself, so a reconnect
        /// also resets g_data_in to the same value. The cast sits inside the try block, so input
        /// that is not an array ends in the last catch.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] p_data_inO = (object[])p_data_in;
                object[] p_data_outO;
                int valret = com.ProgramLogin(p_data_inO, out p_data_outO, out p_txtError);
                p_data_out = p_data_outO;
                return valret;
                
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException ce)
            {
                if (((IClientChannel)com).State != CommunicationState.Opened)
                    throw new COMException(ce.Message);
                
                    throw new COMException(ce.Message);
            }
            catch (System.TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                // Only the message is kept here, without the type-name prefix the other methods
                // add.
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull becomes [""] as in AS_DataRequest. Any other value is cast before the try block,
        /// so input that is not an array is not wrapped in a COMException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] datos;
            if (pDataIN is DBNull )
            {
                datos = new object[1];
                datos[0] = "";
            }
            else
                datos = (object[])pDataIN;
            try
            {
                object[] vparams;
                int valret = com.Generic(datos, out vparams);
                pDataOUT = vparams;
                return valret;
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException ce)
            {
                // No reconnect is attempted. The caller receives the exception type name followed
                // by the inactivity text.
                throw new COMException(ce.GetType().FullName + Message);
            }
            catch (System.TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + Message);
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
                // The service's DateTime is returned as is, with no conversion of time zone or
                // kind.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + "  " + Message);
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
                // This is a one-way effect from the caller's view: nothing is returned, and
                // failures arrive only as COMException.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + "  " + Message);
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
                // The cast sits inside the try block, so a non-array pArrPrograma is reported
                // through the general catch. pDataOUT receives the service's array only when the
                // call succeeds.
                object[] pDataINO = (object[])pArrPrograma;
                object[] data_out;
                com.BuscarPathProgramaArreglo(pDataINO, pStParams, pStTipUsua, pStCodUsua, out data_out);
                pDataOUT = data_out;
            }
            catch (FaultException ff)
            {

                throw new COMException(ff.Message);
            }
            catch (CommunicationException ce)
            {

                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + "  " + Message);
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
                object[] pDataINO = (object[])pDataIN;

                // The service's integer result is returned unchanged, so its meaning is defined on
                // the service side.
                return com.GenerarRMT(pDataINO);
                
                
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException ce)
            {

                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + "  " + Message);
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
                // The array is sent as is. After a communication failure the caller has to
                // reconnect through Set_Appserver and ProgramLogin itself.
                object[] pDataINO = (object[])pDataIN;
                com.AsignaEmpresa(pDataINO);
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException ce)
            {

                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataINO = (object[])pDataIN;
                object[] vpDataOUT;
                // pStError is filled by the service and returned together with its result code. An
                // exception from the call leaves the caller with a COMException instead.
                int result = com.EjecutarSQL(pDataINO, out vpDataOUT, out pStError);
                pDataOUT = vpDataOUT;
                return result;
            }
            catch (FaultException ff)
            {
                throw new COMException(ff.Message);
            }
            catch (CommunicationException ce)
            {

                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tt)
            {
                throw new COMException(tt.GetType().FullName + "  " + Message);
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
        /// With no channel, for example when Set_Appserver never ran, this does nothing. The field
        /// keeps its reference afterwards, so the instance should not be used again without calling
        /// Set_Appserver.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel must be aborted, because Close on a faulted WCF channel
                // throws. So is one that fails to close.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    try
                    {
                        ((IClientChannel)com).Close();
                    }
                    catch (Exception)
                    {
                        ((IClientChannel)com).Abort();
                    }
            }
        }

        #endregion
    }
}
