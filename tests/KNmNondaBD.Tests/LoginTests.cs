using KNmNondaBD;
using Xunit;

namespace KNmNondaBD.Tests
{
    public class LoginTests : IClassFixture<StandInServer>
    {
        readonly StandInServer server;
        public LoginTests(StandInServer server) { this.server = server; }

        [Fact]
        public void ProgramLoginIsAcceptedOrRefusedWithTheServersText()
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
                Assert.Equal("Login refused for user admin", error);
            }
        }
    }
}
