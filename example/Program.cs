/*
 * Drives KNmDiafa from the command line as the COM client would. It points KNmDiafa at the server,
 * logs in and picks company "01". It then stores two rows under provider "clients" and reads back
 * the provider names, those rows and the server's date, printing each answer.
 */
using System;
using KNmDiafaBD;

namespace Example
{
    /// <summary>
    /// Plays the Delphi COM client's part. Usage: Example.exe host port user password
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (KNmDiafa server = new KNmDiafa())
            {
                server.Set_Appserver(args[0], args[1]);
                int result = server.ProgramLogin(new object[] { args[2], args[3] }, out object dataOut, out string error);
                Console.WriteLine("ProgramLogin: " + result + " " + error);
                // Any nonzero result ends the run before the calls that need a login.
                if (result != 0)
                    return;
                server.AsignaEmpresa(new object[] { "01" });
                object ownerData = null;
                object rejected = server.AS_ApplyUpdates("clients", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, 0, out int errorCount, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + errorCount + " errors, result " + (rejected is DBNull ? "DBNull" : rejected));
                Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
                object parameters = DBNull.Value;
                // A Count of -1 asks for every row, and recsOut gets how many came back.
                object records = server.AS_GetRecords("clients", -1, out int recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut + " rows");
                foreach (object[] row in (object[])records)
                    Console.WriteLine("  " + string.Join(", ", row));
                Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            }
        }
    }
}
