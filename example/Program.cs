/*
 * Points a KNmPemag object at the host and port from the command line, logs in with the user and
 * password arguments, and prints the results of four calls. A COMException from any call is
 * printed instead, and the using block disposes the object either way.
 */
using System;
using System.Runtime.InteropServices;
using KNmPemagBD;

// Does the COM client's part: Example.exe host port user password
class Program
{
    static void Main(string[] args)
    {
        using (var server = new KNmPemag())
        {
            try
            {
                server.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                // The login result is only printed, so the later calls run even after a failed
                // login.
                int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + error);
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
                int records = server.Generic(new object[] { "ConsultaEmpleados", "1001", 2026 }, out dataOut);
                Console.WriteLine("Generic: " + records + " [" + string.Join(", ", (object[])dataOut) + "]");
                Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
            }
            catch (COMException e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
