using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmNondaBD;
using Xunit;

namespace KNmNondaBD.Tests
{
    /// <summary>Faults, lost servers and reconnects; each test runs its own stand-in.</summary>
    public class FailureTests
    {
        /// <summary>
        /// Text the tests expect inside the COMException message when a call times out or the
        /// server can no longer be reached; Contains is used, so the message may carry more.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        [Fact]
        public void AServerFaultReachesTheCallerWithItsText()
        {
            using (var server = new StandInServer())
            using (var knmNonda = server.Connect(login: false))
            {
                var ex = Assert.Throws<COMException>(() => knmNonda.BuscarFechaServidor());
                Assert.Equal("BuscarFechaServidor refused: this session has not logged in", ex.Message);
            }
        }

        [Fact]
        public void RetryingCallsReconnectAndLogInAgainAfterTheServerRestarts()
        {
            using (var server = new StandInServer())
            using (var knmNonda = server.Connect())
            {
                // Stop kills the process and Start runs a new one on the same Port; the new
                // process has no record of the old session, so an unlogged call would be refused.
                server.Stop();
                server.Start();
                int recsOut;
                object ownerData = "", parameters = "x";
                // The echoed call shows that KNmNonda reconnected and logged in again before
                // retrying; the null CommandText arrives as '' and the single value "x" as the
                // array ['x'].
                Assert.Equal("AS_GetRecords('Empleados', 1, 0, '', ['x'], '')",
                    knmNonda.AS_GetRecords("Empleados", 1, out recsOut, 0, null, ref parameters, ref ownerData));
            }
        }

        [Fact]
        public void AStatementOrUpdateThatTimesOutIsNotSentAgainButTheSessionIsRebuilt()
        {
            using (var server = new StandInServer(delaySeconds: 2))
            using (var knmNonda = server.Connect())
            {
                object dataOut, ownerData = "";
                string error;
                int errorCount;
                TimeOutAfterOneSecond(knmNonda);
                Assert.Contains(Inactivity, Assert.Throws<COMException>(() => knmNonda.EjecutarSQL(new object[] { "INSERT" }, out dataOut, out error)).Message);
                // Set again because the session is rebuilt after the first timeout, and the field
                // may then hold a new channel with the default timeout.
                TimeOutAfterOneSecond(knmNonda);
                Assert.Contains(Inactivity, Assert.Throws<COMException>(() => knmNonda.AS_ApplyUpdates("Empleados", new byte[] { 1 }, -1, out errorCount, ref ownerData)).Message);
                Assert.Equal(1, knmNonda.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                // Output is complete only after Stop; a single line for each shows that neither
                // the timed-out statement nor the update was sent a second time.
                server.Stop();
                Assert.Single(server.Output, line => line.StartsWith("EjecutarSQL(['INSERT'])"));
                Assert.Single(server.Output, line => line.StartsWith("AS_ApplyUpdates("));
            }
        }

        static void TimeOutAfterOneSecond(KNmNonda knmNonda)
        {
            // Reads KNmNonda's non-public channel field through reflection; the channel that
            // ChannelFactory builds is an IContextChannel, whose OperationTimeout bounds each
            // call.
            var channel = typeof(KNmNonda).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(knmNonda);
            ((IContextChannel)channel).OperationTimeout = TimeSpan.FromSeconds(1);
        }

        [Fact]
        public void AfterTheServerWentAwayCallsReportInactivityLoginReturnsZeroAndDisposeSucceeds()
        {
            KNmNonda generic, fecha, login;
            using (var server = new StandInServer())
            {
                // All three sessions are opened and logged in before the server is stopped;
                // leaving the using block then finds the process exited and does not stop it
                // again.
                generic = server.Connect();
                fecha = server.Connect();
                login = server.Connect();
                server.Stop();
            }
            object dataOut;
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => generic.Generic(new object[] { 1 }, out dataOut)).Message);
            Assert.Contains(Inactivity, Assert.Throws<COMException>(() => fecha.BuscarFechaServidor()).Message);
            string error;
            // ProgramLogin does not throw here: the test expects 0 with a non-empty error text,
            // while the other calls raise the inactivity message.
            Assert.Equal(0, login.ProgramLogin(new object[] { StandInServer.User, StandInServer.Password }, out dataOut, out error));
            Assert.NotEmpty(error);
            // Dispose must not throw even though the server behind the channels is gone.
            generic.Dispose();
            fecha.Dispose();
            login.Dispose();
        }
    }
}
