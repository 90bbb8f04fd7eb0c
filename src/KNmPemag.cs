/*
 * Exposes a COM-visible object that forwards each COM client call, including the Midas IAppServer
 * data-provider calls, to a remote WCF service through the channel held in com. Callers must first
 * call Set_Appserver, which stores host and port and opens the channel, and then ProgramLogin,
 * which sends the login data and keeps it in g_data_in. Each method casts or wraps its variant
 * arguments into the object arrays the contract expects, calls the channel, and rethrows failures
 * as COMException. For several calls a dropped connection triggers InicializaServer, which
 * rebuilds the channel from the saved host and port, replays the saved login on the new session,
 * and repeats the call once.
 */
using System;
using System.ServiceModel;
using KNmPemagBD.ServiceReference;
using System.Runtime.InteropServices;

namespace KNmPemagBD
{
    /// <summary>
    /// AutoDual publishes the class's own members, including the IAppServer methods, in the COM
    /// type library, so clients can bind early or late.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPemagBD.KNmPemag")]
    [Guid("7562F8A2-B68D-48B3-8EBD-8FD43049C5A9")]
    [ComVisible(true)]
    public class KNmPemag : IKNmPemag, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// User-facing text appended to the exception type name when the channel drops or times out
        /// and the call is not repeated.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Proxy for the remote service; it stays null until Set_Appserver runs, so any call made
        /// earlier fails and is reported as a COMException by the general catch.
        /// </summary>
        IKNmPemagWCF com;

        /// <summary>
        /// Host and port are kept so InicializaServer can rebuild the channel after a lost
        /// connection.
        /// </summary>
        String g_host;
        String g_port;

        public KNmPemag()
        {

        }

        /// <summary>
        /// Reconnects and logs in again with the login data kept from the last ProgramLogin call. A
        /// new channel is a new session, so the earlier login does not carry over to it.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // A result of 1 is treated as failure, and the server's error text becomes the
            // exception message. ProgramLogin returns 0 on a communication error or timeout, so in
            // those cases this method does not throw and the retried call still goes ahead.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                 throw new COMException(g_Txterror);
        }


        public Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            
            try
            {
                // A null result is returned as DBNull.Value so the COM client receives a null
                // variant instead of an empty reference.
                object objAS_ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objAS_ApplyUpdates == null)
                    return DBNull.Value;
                else
                    return objAS_ApplyUpdates;
            }
            catch (FaultException f)
            {

                // FaultException derives from CommunicationException, so it must be caught first.
                // Errors raised by the service are passed on with their message and never cause a
                // reconnect.
                throw new COMException(f.Message);
            }
            catch (CommunicationException ce)
            {
                InicializaServer();
                // The single retry runs inside the catch block. Exceptions thrown here are not
                // handled by the later catch clauses, so a second failure reaches the caller as
                // the raw exception, not a COMException.
                object objAS_ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objAS_ApplyUpdates == null)
                    return DBNull.Value;
                else
                    return objAS_ApplyUpdates;
            }
            catch (TimeoutException te)
            {
                // Not retried: the server may already have applied the delta before the timeout.
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other error is reported as the exception's full type name followed directly
                // by its message, with no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }



        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText becomes an empty string, and a DBNull Params becomes "". A
            // non-array value is wrapped in a one-element array. For example, DBNull gives [""]
            // and 5 gives [5].
            if (CommandText == null)
                CommandText = "";
            if (Params == DBNull.Value)
                Params = "";
            object[] Data;
            if (Params is object[])
                Data = (object[])Params;
            else
            {
                Data = new object[1];
                Data[0] = Params;
            }


            try
            {
                object objAS_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Data, ref OwnerData);
                // Params is reset to "" after the call, so the caller never sees the array the
                // service returned by reference in Data.
                Params = "";
                return objAS_GetRecords;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                InicializaServer();
                object objAS_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Data, ref OwnerData);
                Params = "";
                return objAS_GetRecords;
            }
            catch (TimeoutException te)
            {
                // Unlike AS_ApplyUpdates, this read is repeated after a timeout as well as after a
                // lost connection.
                InicializaServer();
                object objAS_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Data, ref OwnerData);
                Params = "";
                return objAS_GetRecords;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public Object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pData;
            // Anything other than DBNull is cast to object[]. The cast runs before the try, so a
            // non-array argument surfaces as an InvalidCastException rather than a COMException.
            if (!(Data is DBNull))
                pData = (object[])Data;
            else
            {
                // DBNull is sent as [""], because the contract takes an array.
                pData = new object[1];
                pData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                // The call is made again once, after reconnecting and logging in.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, pData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        public Object AS_GetProviderNames()
        {
            try
            {
                // The service's result is returned unchanged, with no null-to-DBNull conversion as
                // in AS_ApplyUpdates.
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        public Object AS_GetParams(string ProviderName, ref Object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference so that values the service writes back reach
                // the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }

        /// <summary>
        /// Row is passed through as is; only a lost connection leads to a reconnect and one repeat.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }


        }

        public void AS_Execute(string ProviderName, string CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {

                // A lost connection is not retried here; the caller gets only the channel's
                // message.
                throw new COMException(ce.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {

                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The raw login argument is saved before the cast, so InicializaServer can replay
                // exactly what the client sent.
                g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int valor = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return valor;
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                // On a communication error or timeout the method does not throw. It returns 0,
                // sets p_data_out to a boxed 0, and puts the message in p_txtError.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception ex)
            {

                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDatain;
            // DBNull is replaced by [""]. Any other value must be an object[], and the cast
            // happens outside the try block.
            if (pDataIN is DBNull)
            {
                pDatain = new object[1];
                pDatain[0] = "";
            }
            else
                pDatain = (object[])pDataIN;

            try
            {
                object[] pDataout;
                int valor = com.Generic(pDatain, out pDataout);
                pDataOUT = pDataout;
                return valor;
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                // Generic is not retried; a lost connection is reported with the inactivity
                // message.
                throw new COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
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
                // The server's clock is returned directly to the caller; this call is never
                // retried.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                // These methods separate the type name from the message with two spaces, unlike
                // the AS_ methods.
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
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
                // Failures are only translated into COMException; there is no reconnect.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        ///<summary>Metodo que devuelve los datos del path del objeto 1. nombreprograma 2. path 3. ejecutable pIn:[0]:0,1,2, 0[Comando][Codigo][Tipo Salida];1[codigo proceso];2[codigo usuario]
        /// pOut: [0] cod_cadhiloprog, [1] tip_salprog, [2] nom_prog, [3] nom_cadhiloprog, [4] nom_dll_cadhiloprog en caso de error lanza excepción COMException</summary>

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast runs inside the try, so a wrong argument type becomes a COMException
                // whose text starts with the InvalidCastException type name.
                object[] pDataIN = (object[])pArrPrograma;
                object[] pDataout;
                com.BuscarPathProgramaArreglo(pDataIN, pStParams, pStTipUsua, pStCodUsua, out pDataout);
                pDataOUT = pDataout;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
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
                // The variant must hold an object[]; the service's integer result is returned
                // unchanged.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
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
                // The same cast and error translation as GenerarRMT, with no result to return.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        ///<summary>Metodo que inserta, actualiza o borra arreglo en base de datos pIn:[0]:datos pOut: [0] datos</summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOut;
                // The integer result, the output array and the error text all come straight from
                // the service.
                int valor = com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return valor;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                // After reconnecting, the same input array is sent again. pStError and pDataOUT
                // are taken from the second call only.
                InicializaServer();

                object[] pDataOut;
                int valor = com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return valor;
            }
            catch (TimeoutException te)
            {
                // Not retried: the server may already have run the statement before the timeout.
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        ///<summary>Metodo que ejecuta metodos en forma remota con los siguientes parámetros:
        ///pStMetodo= Nombre del Método
        ///pDataIn = Arreglo de Objetos con los parámetros que necesita el Método en el mismo orden que son pedidos
        ///pDataOut = Devuelve el Arreglo de Objetos con los datos que emite el Método en el mismo orden en que han salido los resultados desde la transacción
        ///pStError= Texto que devuelve en caso de ocurrir un error en la ejecución remota</summary>

        public int ExecRemoteFunction(string pStMetodo, object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pDataOUT;
                // There is no reconnect on a lost connection for this call, even though it also
                // runs remote methods.
                int valor = com.ExecRemoteFunction(pStMetodo, (object[])pDataIn, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return valor;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// Outputs of the login replayed by InicializaServer. Only g_Txterror is read, as the
        /// exception message.
        /// </summary>
        Object g_data_out;
        /// <summary>
        /// Set by each ProgramLogin call and read back by InicializaServer.
        /// </summary>
        Object g_data_in;
        String g_Txterror;

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The previous channel, if any, is aborted so its connection is released.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The channel is obtained from the wrapper built with the given host and port. It
            // replaces com for all later calls.
            com = new KactusDiscovery.ServiceWrapper<IKNmPemagWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Releases the channel if one was ever created.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Closing a faulted WCF channel throws, so a faulted channel is aborted and only a
                // healthy one is closed gracefully.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
            
        }
    }
}
