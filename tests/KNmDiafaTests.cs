using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmDiafaBD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test joins KNmDiafa to the stand-in application server as the COM client does:
    /// Set_Appserver on 127.0.0.1 and a free port, then ProgramLogin, then the call.
    /// </summary>
    public class KNmDiafaTests : IDisposable
    {
        /// <summary>
        /// The tests expect this text at the end of the COMException message when a call on a lost
        /// connection is not retried.
        /// </summary>
        private const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly string port;
        private ServiceHost host;
        private readonly KNmDiafa server = new KNmDiafa();
        private object ownerData;

        public KNmDiafaTests()
        {
            // Port 0 lets the system pick a free loopback port, and the listener is stopped at
            // once so the host can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            RestartHost();
            server.Set_Appserver("127.0.0.1", port);
        }

        private void RestartHost()
        {
            // Abort drops the old host and its sessions at once, so a client connected before
            // holds a dead channel; host is null on the constructor's call.
            host?.Abort();
            host = StandInServer.Start("127.0.0.1", port, new Dictionary<string, string> { { "ana", "secret" } });
        }

        private int Login(string password, out object dataOut, out string error)
        {
            return server.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
        }

        private void LoginAndAdd(string provider, params object[] rows)
        {
            Assert.Equal(0, Login("secret", out _, out _));
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates(provider, rows, 0, out int errors, ref ownerData));
            Assert.Equal(0, errors);
        }

        public void Dispose()
        {
            server.Dispose();
            host.Abort();
        }

        [Fact]
        public void ProgramLogin_GivesZeroAndDataForTheRightPairAndOneWithTheErrorOtherwise()
        {
            Assert.Equal(1, Login("wrong", out _, out string error));
            Assert.Contains("Wrong user or password", error);
            Assert.Equal(0, Login("secret", out object dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);

            RestartHost();
            // The client's channel died with the old host, and the test expects ProgramLogin to
            // answer 1 here although the pair is right.
            Assert.Equal(1, Login("secret", out _, out error));
        }

        [Fact]
        public void ApplyUpdatesThenGetRecords_ReadsTheRowsBackAndEmptiesParams()
        {
            LoginAndAdd("clients", new object[] { 1, "Ana" }, new object[] { 2, "Luis" });
            object parameters = new object[] { new object[] { "id", 1 } };
            // Count 1 gives only the first stored row, and the test expects the ref parameters to
            // come back as an empty string.
            object records = server.AS_GetRecords("clients", 1, out int recsOut, 0, "select", ref parameters, ref ownerData);
            Assert.Equal(1, recsOut);
            Assert.Equal(new object[] { new object[] { 1, "Ana" } }, records);
            Assert.Equal("", parameters);
            Assert.Equal(new object[] { new object[] { "id", 1 } }, server.AS_GetParams("clients", ref ownerData));

            parameters = DBNull.Value;
            records = server.AS_GetRecords("clients", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(2, recsOut);
            Assert.Equal(2, ((object[])records).Length);
            // DBNull parameters reach the server as a one-item array holding an empty string;
            // Generic's input below arrives the same way.
            Assert.Equal(new object[] { "" }, server.AS_GetParams("clients", ref ownerData));
        }

        [Fact]
        public void ProviderCalls_ReachTheProviderTable()
        {
            LoginAndAdd("orders", new object[] { "a", 10 }, new object[] { "b", 20 }, new object[] { "a", 30 }, new object[] { "", 40 });
            // The plain string is rejected and counted as one error, while the array beside it is
            // still stored, so orders ends with five rows.
            Assert.Equal(new object[] { "loose" }, server.AS_ApplyUpdates("orders", new object[] { "loose", new object[] { "c", 1 } }, 0, out int errors, ref ownerData));
            Assert.Equal(1, errors);
            // Contains, not Equal: the provider table is static, so names added by other tests in
            // the process stay listed.
            Assert.Contains("orders", (string)server.AS_GetProviderNames());
            Assert.Equal(new object[] { "b", 20 }, server.AS_RowRequest("orders", 1, 0, ref ownerData));
            Assert.Equal(2, ((object[])server.AS_DataRequest("orders", new object[] { "a" })).Length);
            // DBNull becomes { "" }, so only the row whose first value is the empty string
            // matches.
            Assert.Equal(new object[] { new object[] { "", 40 } }, server.AS_DataRequest("orders", DBNull.Value));
            // A plain string is no array, and the test expects the client to throw
            // InvalidCastException, not a COMException.
            Assert.Throws<InvalidCastException>(() => server.AS_DataRequest("orders", "a"));

            object parameters = null;
            server.AS_Execute("orders", "a", ref parameters, ref ownerData);
            // AS_Execute removed both "a" rows and passes that count back in parameters, so (b,20)
            // moves to index 0.
            Assert.Equal(2, parameters);
            Assert.Equal(new object[] { "b", 20 }, server.AS_RowRequest("orders", 0, 0, ref ownerData));
        }

        [Fact]
        public void DataGatewayCalls_ForwardTheirInputAndAnswer()
        {
            Assert.Equal(0, Login("secret", out _, out _));
            server.AsignaEmpresa(new object[] { "01" });
            Assert.Equal(1, server.Generic(DBNull.Value, out object dataOut));
            Assert.Equal(new object[] { "ana", "01", "" }, dataOut);
            Assert.True(Math.Abs((server.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            server.ActualizarSalidas("NM001");
            Console.SetOut(console);
            Assert.Contains("ana left NM001", log.ToString());
            server.BuscarPathProgramaArreglo(new object[] { "NM001" }, "p", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "A/ana/NM001?p" }, dataOut);
            Assert.Equal(2, server.GenerarRMT(new object[] { "x", "", "y" }));

            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1", 5 }, out dataOut, out string error));
            Assert.Equal(new object[] { "select 1", 1 }, dataOut);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Empty SQL statement", error);
        }

        [Fact]
        public void ServiceFault_ReachesTheCallerAsComExceptionWithTheFaultText()
        {
            Assert.Equal(0, Login("secret", out _, out _));
            COMException fault = Assert.Throws<COMException>(() => server.AS_GetParams("nowhere", ref ownerData));
            Assert.Equal("Unknown provider nowhere", fault.Message);
        }

        [Fact]
        public void LostConnection_RetriesAfterReLoginOnlyWhereTheCodeDoes()
        {
            LoginAndAdd("kept", new object[] { 1 }, new object[] { 2 });
            RestartHost();
            object parameters = DBNull.Value;
            // The rows survived the restart, but 2 comes back only if the client logged in again
            // on a new connection and retried.
            server.AS_GetRecords("kept", -1, out int recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(2, recsOut);

            RestartHost();
            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out _, out _));

            RestartHost();
            // Generic is not retried, and the test expects the inactivity text at the end of the
            // message.
            Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => server.Generic(new object[] { 1 }, out _)).Message);

            // Under Mono a second call on the dropped connection fails otherwise, and a first call
            // on a connection that never answered waits: open a new one and use it once.
            server.Set_Appserver("127.0.0.1", port);
            server.BuscarFechaServidor();
            RestartHost();
            Assert.EndsWith("  " + Inactivity, Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            Assert.Equal(0, Login("secret", out _, out _));
            server.Dispose();
            // After Dispose even this call, which needs no login, fails; the fixture's Dispose
            // then runs again and must not throw.
            Assert.Throws<COMException>(() => server.BuscarFechaServidor());
        }
    }
}
