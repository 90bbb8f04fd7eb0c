using System;
using System.Runtime.InteropServices;

namespace KNmPemagBD
{
    /// <summary>
    /// COM callers use this interface. Its Guid and member order make up the binary contract, so
    /// adding, removing or reordering members breaks existing clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("55AE55CF-5222-423A-A124-BE63898517C5")]
    public interface IKNmPemag
    {
        /// <summary>
        /// Has to be called first. It creates the service channel that every other member uses.
        /// </summary>
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Also records the login input so the bridge can log in again automatically after a
        /// reconnect.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        ///<summary>Clase que devuelve resultados a partir de un método ejecutado con los siguientes parámetros:
        ///pDataIN= Arregio de objetos:
        ///pDataIN(0)= Método a ejecutarse.
        ///pDataIN(1 hasta n)= Parámetros que se enviarán a la transacción.
        ///OJO, la rutina está pensada para recibir desde el cliente datos con BLOB porque esta función convierte estos datos a TEXTO.
        ///pDataOUT = Arreglo de Objetos que devuelve los datos en bruto extraídos desde la base de datos.
        ///Envío un arreglo con los nombres de los parámetros exportados para ser mapeados en el cliente.
        ///Retorna el número de registros exportados.</summary>
        int Generic(object pDataIN, out object pDataOUT);

        /// <summary>
        /// Returns the server's date, not the client's.
        /// </summary>
        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        /// <summary>
        /// May be retried automatically after a lost connection, so the statement can run twice.
        /// A timeout is not retried.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        ///<summary>Metodo que ejecuta metodos en forma remota con los siguientes parámetros:
        ///pStMetodo= Nombre del Método
        ///pDataIn = Arreglo de Objetos con los parámetros que necesita el Método en el mismo orden que son pedidos
        ///pDataOut = Devuelve el Arreglo de Objetos con los datos que emite el Método en el mismo orden en que han salido los resultados desde la transacción
        ///pStError= Texto que devuelve en caso de ocurrir un error en la ejecución remota</summary>

        int ExecRemoteFunction(string pStMetodo, object pDataIn, out object pDataOut, out string pStError);
    }
}
