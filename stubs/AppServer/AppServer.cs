// STAND-IN for the application server that KNmPemag talks to, which can't be had here. It hosts
// IKNmPemagWCF over NetTcpBinding(SecurityMode.None), one instance a session, answers every member
// from its input and writes one line for each call it receives.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmPemagBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmPemagWCF
    {
        static readonly string[] Providers = { "dspDatos", "dspParametros" };
        static TextWriter Log = TextWriter.Null;
        string user;

        /// <summary>Opens the service at net.tcp://{host}:{port}/IKNmPemagWCF until the host is closed.</summary>
        public static ServiceHost Start(string host, int port, TextWriter log)
        {
            Log = TextWriter.Synchronized(log);
            var server = new ServiceHost(typeof(AppServer));
            server.AddServiceEndpoint(typeof(IKNmPemagWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + host + ":" + port + "/" + nameof(IKNmPemagWCF));
            server.Open();
            return server;
        }

        static void Main(string[] args)
        {
            Start(args[0], int.Parse(args[1]), Console.Out);
            Console.WriteLine("AppServer listening on " + args[0] + ":" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Logs the call, then refuses it unless the session has logged in.</summary>
        void Call(string member, params object[] args)
        {
            Log.WriteLine(member + "(" + string.Join(", ", args) + ")");
            if (user == null)
                throw new FaultException(member + ": no se ha iniciado sesión (ProgramLogin)");
        }

        static string Text(object[] data)
        {
            return data == null ? "" : string.Join(",", data);
        }

        static byte[] Packet(params object[] parts)
        {
            return Encoding.UTF8.GetBytes(string.Join("|", parts));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log.WriteLine("ProgramLogin(" + Text(pDataIN) + ")");
            string name = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string password = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (name == "" || password == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        /// <summary>pDataIN[0] names the method; its parameters come back as text, one a record.</summary>
        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", Text(pDataIN));
            pDataOUT = pDataIN.Skip(1).Select(p => (object)Convert.ToString(p)).ToArray();
            return pDataOUT.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", Text(pArrPrograma), pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", Text(pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", Text(pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", Text(pDataIN));
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int ExecRemoteFunction(string pStMetodo, object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("ExecRemoteFunction", pStMetodo, Text(pDataIn));
            pDataOut = new object[] { pStMetodo }.Concat(pDataIn).ToArray();
            pStError = "";
            return pDataIn.Length;
        }

        /// <summary>Every update is applied, so there are no errors to report.</summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Text(Params), OwnerData);
            RecsOut = Count;
            return Packet(ProviderName, CommandText, Text(Params));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Text(Data));
            return Packet(ProviderName, Text(Data));
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", Providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return Packet(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Packet(ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }
    }
}
