using System;
using System.Runtime.InteropServices;
using KNmNondaBD;
using Xunit;

namespace KNmNondaBD.Tests
{
    /// <summary>One test a job, through KNmNonda as the COM caller uses it, against one stand-in.</summary>
    public class JobTests : IClassFixture<StandInServer>
    {
        readonly StandInServer server;
        /// <summary>
        /// xUnit creates the StandInServer once for the class and hands the same one to every test;
        /// after the last test it disposes it, which stops the process.
        /// </summary>
        public JobTests(StandInServer server) { this.server = server; }

        [Fact]
        public void ConnectAndProgramLoginIsAcceptedOrRefusedWithTheServersText()
        {
            using (var knmNonda = server.Connect(login: false))
            {
                IKNmNonda client = knmNonda;
                object dataOut;
                string error;
                Assert.Equal(0, client.ProgramLogin(new object[] { StandInServer.User, StandInServer.Password }, out dataOut, out error));
                Assert.Equal(new object[] { StandInServer.User }, dataOut);
                Assert.Equal("", error);
                Assert.Equal(1, client.ProgramLogin(new object[] { StandInServer.User, "wrong" }, out dataOut, out error));
                Assert.Equal("Login refused for user 'admin'", error);
            }
        }

        [Fact]
        public void ProviderCallsForwardTheirArgumentsAndRefValues()
        {
            using (var knmNonda = server.Connect())
            {
                Midas.IAppServer appServer = knmNonda;
                object ownerData = "owner", parameters = "param";
                // The provider name comes first in the echo, then the remaining arguments; the int
                // RequestType 2 is printed without quotes.
                Assert.Equal("AS_GetParams('Nomina', 'owner')", appServer.AS_GetParams("Nomina", ref ownerData));
                Assert.Equal("AS_RowRequest('Nomina', 'fila', 2, 'owner')", appServer.AS_RowRequest("Nomina", "fila", 2, ref ownerData));
                appServer.AS_Execute("Cargos", "UPDATE", ref parameters, ref ownerData);
                Assert.Equal("param", parameters);
                Assert.Equal("owner", ownerData);
                var providerNames = ((string)appServer.AS_GetProviderNames()).Split(',');
                Assert.Contains("Nomina", providerNames);
                Assert.Contains("Cargos", providerNames);
            }
        }

        [Fact]
        public void GetRecordsSendsNullCommandTextAsEmptyAndWrapsSingleOrDBNullParams()
        {
            using (var knmNonda = server.Connect())
            {
                Midas.IAppServer appServer = knmNonda;
                int recsOut;
                object ownerData = "owner", parameters = "x";
                Assert.Equal("AS_GetRecords('Empleados', 10, 0, '', ['x'], 'owner')",
                    appServer.AS_GetRecords("Empleados", 10, out recsOut, 0, null, ref parameters, ref ownerData));
                Assert.Equal(1, recsOut);
                Assert.Equal("", parameters);
                // DBNull becomes an array holding one empty string, so RecsOut is again 1.
                parameters = DBNull.Value;
                Assert.Equal("AS_GetRecords('Empleados', 10, 0, 'SELECT', [''], 'owner')",
                    appServer.AS_GetRecords("Empleados", 10, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
                Assert.Equal(1, recsOut);
                // An array is sent as it stands: two items give RecsOut 2, and parameters again
                // come back empty.
                parameters = new object[] { "a", 2 };
                Assert.Equal("AS_GetRecords('Empleados', 10, 0, 'SELECT', ['a',2], 'owner')",
                    appServer.AS_GetRecords("Empleados", 10, out recsOut, 0, "SELECT", ref parameters, ref ownerData));
                Assert.Equal(2, recsOut);
                Assert.Equal("", parameters);
            }
        }

        [Fact]
        public void ApplyUpdatesReturnsDBNullForANullResult()
        {
            using (var knmNonda = server.Connect())
            {
                int errorCount;
                object ownerData = "owner";
                Assert.Equal(DBNull.Value, ((Midas.IAppServer)knmNonda).AS_ApplyUpdates("Empleados", new byte[] { 1, 2 }, -1, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);
                Assert.Equal("owner", ownerData);
            }
        }

        [Fact]
        public void DataRequestAndGenericSendDBNullAsOneEmptyString()
        {
            using (var knmNonda = server.Connect())
            {
                Midas.IAppServer appServer = knmNonda;
                // DBNull is sent as [''] and an array as it stands; Generic echoes its input and
                // returns its length, so DBNull gives 1 and a single empty string back.
                Assert.Equal("AS_DataRequest('Nomina', [''])", appServer.AS_DataRequest("Nomina", DBNull.Value));
                Assert.Equal("AS_DataRequest('Nomina', ['a','b'])", appServer.AS_DataRequest("Nomina", new object[] { "a", "b" }));
                object dataOut;
                Assert.Equal(1, knmNonda.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);
                Assert.Equal(2, knmNonda.Generic(new object[] { "a", "b" }, out dataOut));
                Assert.Equal(new object[] { "a", "b" }, dataOut);
            }
        }

        [Fact]
        public void ProgramCallsReturnTheServersAnswers()
        {
            using (var knmNonda = server.Connect())
            {
                IKNmNonda client = knmNonda;
                Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                client.ActualizarSalidas("NM001");
                object dataOut;
                // BuscarPathProgramaArreglo echoes the program array, while GenerarRMT and
                // EjecutarSQL return their input's length, giving 3 and 1.
                client.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p", "A", "admin", out dataOut);
                Assert.Equal(new object[] { "NM001", "NM002" }, dataOut);
                Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
                client.AsignaEmpresa(new object[] { 1 });
                string error;
                Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, dataOut);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            // Not in a using block, because the test disposes the object itself and then expects
            // the closed channel to make the next call fail with a COMException.
            var knmNonda = server.Connect();
            knmNonda.Dispose();
            Assert.Throws<COMException>(() => knmNonda.BuscarFechaServidor());
        }
    }
}
