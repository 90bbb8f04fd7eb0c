/*
 * Checks KNmPemag end to end against the AppServer host. The constructor picks a port and starts a
 * host that writes to a shared StringWriter, Connect and LoggedIn build clients, and each test
 * compares results, out and ref values and exceptions with what the host returns or logs. The host
 * builds its answers from the inputs (UTF-8 byte packets joined with '|', which Text decodes), so
 * each expected value is traced from the arguments. Dispose aborts the host after each test.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmPemagBD;
using Xunit;

/// <summary>
/// Each test hosts the stand-in application server on its own free port on this machine and
/// drives it through KNmPemag, as the COM client does.
/// </summary>
public class KNmPemagTests : IDisposable
{
    /// <summary>
    /// This text is expected in the COMException message from members that do not resend their call
    /// after the connection is lost.
    /// </summary>
    const string Inactividad = "El tiempo de inactividad ha sido superado";
    /// <summary>
    /// The host writes one line per call here. Tests search it to prove that a call reached the
    /// server, or use DoesNotContain to prove that it never did.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    readonly int port;
    ServiceHost server;

    public KNmPemagTests()
    {
        // Binding to port 0 lets the system choose a free loopback port, and stopping the listener
        // frees that port for the host.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        server = AppServer.AppServer.Start("127.0.0.1", port, log);
    }

    public void Dispose()
    {
        // Abort tears the host down at once instead of waiting for open sessions to close.
        server.Abort();
    }

    /// <summary>
    /// Each call opens a new client and session with no login, so the host refuses every member
    /// except ProgramLogin.
    /// </summary>
    KNmPemag Connect()
    {
        var client = new KNmPemag();
        client.Set_Appserver("127.0.0.1", port.ToString());
        return client;
    }

    KNmPemag LoggedIn()
    {
        var client = Connect();
        // A nonempty name and password give 0 and store the user in the host session, which every
        // other member then requires.
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out _, out _));
        return client;
    }

    static string Text(object packet)
    {
        // Packets come back as UTF-8 bytes, so the cast needs a byte array.
        return Encoding.UTF8.GetString((byte[])packet);
    }

    [Fact]
    public void ProgramLoginAnswersTheServersResultAndErrorText()
    {
        var client = Connect();
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out object dataOut, out string error));
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        // A fresh session is used so the failed login does not follow the successful one: an empty
        // password gives 1 and the host's error text.
        Assert.Equal(1, Connect().ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
        Assert.Equal("Usuario o clave vacíos", error);
    }

    [Fact]
    public void Generic()
    {
        // The first element names the method, so three inputs give 2 records, and "1001" and 7
        // both come back as text.
        Assert.Equal(2, LoggedIn().Generic(new object[] { "ConsultaEmpleados", "1001", 7 }, out object dataOut));
        Assert.Equal(new object[] { "1001", "7" }, (object[])dataOut);
    }

    [Fact]
    public void BuscarFechaServidor()
    {
        // The server's clock is checked only to within a minute of the local time.
        Assert.InRange(LoggedIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        Assert.Contains("BuscarFechaServidor()", log.ToString());
    }

    [Fact]
    public void ActualizarSalidas()
    {
        LoggedIn().ActualizarSalidas("PRG01");
        Assert.Contains("ActualizarSalidas(PRG01)", log.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArreglo()
    {
        LoggedIn().BuscarPathProgramaArreglo(new object[] { 0, "PRG01" }, "params", "A", "ana", out object dataOut);
        Assert.Equal(new object[] { 0, "PRG01", "params", "A", "ana" }, (object[])dataOut);
    }

    [Fact]
    public void GenerarRMT()
    {
        Assert.Equal(3, LoggedIn().GenerarRMT(new object[] { "RMT", 2026, 12 }));
        Assert.Contains("GenerarRMT(RMT,2026,12)", log.ToString());
    }

    [Fact]
    public void AsignaEmpresa()
    {
        LoggedIn().AsignaEmpresa(new object[] { "EMP1" });
        Assert.Contains("AsignaEmpresa(EMP1)", log.ToString());
    }

    [Fact]
    public void EjecutarSQL()
    {
        // The host echoes pDataIN, so the count is 2 and the array comes back unchanged.
        Assert.Equal(2, LoggedIn().EjecutarSQL(new object[] { "UPDATE t SET a = ?", 5 }, out object dataOut, out string error));
        Assert.Equal(new object[] { "UPDATE t SET a = ?", 5 }, (object[])dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void ExecRemoteFunction()
    {
        // The result array is the method name followed by the inputs, but the count covers only
        // the two inputs.
        Assert.Equal(2, LoggedIn().ExecRemoteFunction("Calcular", new object[] { 1, "b" }, out object dataOut, out string error));
        Assert.Equal(new object[] { "Calcular", 1, "b" }, (object[])dataOut);
    }

    [Fact]
    public void AS_ApplyUpdatesTurnsANullResultIntoDBNull()
    {
        object owner = "own";
        // The host logs its arguments joined with ", ".
        Assert.Equal(DBNull.Value, LoggedIn().AS_ApplyUpdates("dspDatos", "delta", 3, out int errors, ref owner));
        Assert.Equal(0, errors);
        Assert.Contains("AS_ApplyUpdates(dspDatos, delta, 3, own)", log.ToString());
    }

    [Fact]
    public void AS_GetRecordsWrapsParamsAndResetsThem()
    {
        var client = LoggedIn();
        object owner = null, parameters = new object[] { 1, "x" };
        // The host joins {1, "x"} into "1,x", and afterwards the client has reset parameters to an
        // empty string.
        Assert.Equal("dspDatos|SELECT|1,x", Text(client.AS_GetRecords("dspDatos", 10, out int recs, 0, "SELECT", ref parameters, ref owner)));
        Assert.Equal(10, recs);
        Assert.Equal("", parameters);
        parameters = 5;
        // The scalar 5 reaches the host as an array whose text is "5". The null CommandText leaves
        // an empty part between the bars.
        Assert.Equal("dspDatos||5", Text(client.AS_GetRecords("dspDatos", 10, out recs, 0, null, ref parameters, ref owner)));
        parameters = DBNull.Value;
        // DBNull parameters give an empty last part.
        Assert.Equal("dspDatos|SELECT|", Text(client.AS_GetRecords("dspDatos", 10, out recs, 0, "SELECT", ref parameters, ref owner)));
    }

    [Fact]
    public void AS_DataRequestSendsDBNullAsOneEmptyString()
    {
        var client = LoggedIn();
        Assert.Equal("dspDatos|a,b", Text(client.AS_DataRequest("dspDatos", new object[] { "a", "b" })));
        Assert.Equal("dspDatos|", Text(client.AS_DataRequest("dspDatos", DBNull.Value)));
    }

    [Fact]
    public void AS_GetProviderNames()
    {
        // The host joins its two provider names with commas.
        Assert.Equal("dspDatos,dspParametros", LoggedIn().AS_GetProviderNames());
    }

    [Fact]
    public void AS_GetParams()
    {
        object owner = "own";
        Assert.Equal("dspParametros|own", Text(LoggedIn().AS_GetParams("dspParametros", ref owner)));
    }

    [Fact]
    public void AS_RowRequest()
    {
        object owner = null;
        Assert.Equal("dspDatos|fila|2", Text(LoggedIn().AS_RowRequest("dspDatos", "fila", 2, ref owner)));
    }

    [Fact]
    public void AS_Execute()
    {
        object parameters = 7, owner = "own";
        LoggedIn().AS_Execute("dspDatos", "DELETE", ref parameters, ref owner);
        // 7 and "own" appear in the log as the Params and OwnerData the host received.
        Assert.Contains("AS_Execute(dspDatos, DELETE, 7, own)", log.ToString());
    }

    [Fact]
    public void AfterALostConnectionRetryingMembersLogInAgainAndOthersReportInactivity()
    {
        // Four sessions are logged in before the host is replaced.
        KNmPemag generic = LoggedIn(), sql = LoggedIn(), apply = LoggedIn(), records = LoggedIn();
        // Restarting on the same port drops every session, and the new host has no logged-in user.
        server.Close();
        server = AppServer.AppServer.Start("127.0.0.1", port, log);

        // On Mono the lost connection comes back as a timeout, which writes must not resend.
        Assert.Contains(Inactividad, Assert.Throws<COMException>(() => generic.Generic(new object[] { "M" }, out _)).Message);
        Assert.Contains(Inactividad, Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "UPDATE" }, out _, out _)).Message);
        object delta = "delta", owner = null;
        Assert.Contains(Inactividad, Assert.Throws<COMException>(() => apply.AS_ApplyUpdates("dspDatos", delta, 0, out _, ref owner)).Message);
        // The log is shared by both hosts, and no earlier call used these members, so their
        // absence shows the writes were never resent.
        Assert.DoesNotContain("EjecutarSQL", log.ToString());
        Assert.DoesNotContain("AS_ApplyUpdates", log.ToString());
        object parameters = "";
        // The call succeeds although the host refuses calls without a login, so the client logged
        // in again on the new session before resending.
        Assert.Equal("dspDatos|SELECT|", Text(records.AS_GetRecords("dspDatos", 1, out _, 0, "SELECT", ref parameters, ref owner)));
    }

    [Fact]
    public void DisposeReleasesTheChannel()
    {
        var client = LoggedIn();
        client.Dispose();
        // After Dispose, a call fails with a COMException whose message names
        // ObjectDisposedException.
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void ServerFaultsBecomeCOMExceptionsWithTheServersMessage()
    {
        var client = Connect();
        // The host's FaultException text becomes the COMException message unchanged.
        Assert.Equal("Generic: no se ha iniciado sesión (ProgramLogin)",
            Assert.Throws<COMException>(() => client.Generic(new object[] { "M" }, out _)).Message);
        object parameters = "", owner = null;
        Assert.Equal("AS_GetRecords: no se ha iniciado sesión (ProgramLogin)",
            Assert.Throws<COMException>(() => client.AS_GetRecords("dspDatos", 1, out _, 0, "", ref parameters, ref owner)).Message);
    }

    [Fact]
    public void WrongArgumentTypes()
    {
        var client = LoggedIn();
        // A string where an array is expected raises InvalidCastException directly from Generic
        // and AS_DataRequest. EjecutarSQL wraps it in a COMException whose message starts with the
        // type name, and ProgramLogin gives a COMException.
        Assert.Throws<InvalidCastException>(() => client.Generic("texto", out _));
        Assert.Throws<InvalidCastException>(() => client.AS_DataRequest("dspDatos", "texto"));
        Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => client.EjecutarSQL("texto", out _, out _)).Message);
        Assert.Throws<COMException>(() => client.ProgramLogin("texto", out _, out _));
    }
}
