using Bravinex.Communicator.Common.Abstract;
using Bravinex.Communicator.Common.DTO;
using Bravinex.Communicator.Common.SharedModel;
using Bravinex.Communicator.Common.Tools;
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Security;
using Xunit;

namespace Bravinex.Tests.Server
{
    /// <summary>
    /// Logging in and out through TcpClient, as 006's ServiceClient does: the server's validator
    /// decides every call's user from the credentials the client passes.
    /// </summary>
    [Collection("Server")]
    public class SessionTests
    {
        private readonly ServerFixture server;

        public SessionTests(ServerFixture server)
        {
            this.server = server;
        }

        /// <summary>A new active local user, made by the administrator; its id.</summary>
        public static string AddUser(ServerFixture server, string name, bool active = true, string email = null)
        {
            var admin = server.Admin();
            admin.AddUser(new LocalUser { Name = name, DisplayName = name.ToUpper(), Password = name + "-pw", IsActive = active, Email = email });
            return admin.GetUsers().Single(u => u.Name == name).UserId;
        }

        [Fact]
        public void LoginAnswersTheServersSessionAndCallsRunAsTheUser()
        {
            var id = AddUser(server, "session-user");
            var service = server.Open("session-user", "session-user-pw").Service;

            Assert.NotEqual(Guid.Empty, service.Login("1.0"));
            Assert.Equal(id, service.GetMySelf().UserId);
            Assert.True(service.IsAlive());
        }

        [Fact]
        public void RefusedCredentialsReachTheClientAsTheValidatorsFault()
        {
            AddUser(server, "inactive-user", active: false);

            FaultException Refusal(string name, string password) =>
                Assert.IsType<FaultException>(Assert.Throws<MessageSecurityException>(() => server.Open(name, password).Service.Login("1.0")).InnerException);

            Assert.Equal("Autoryzacja", Refusal("admin", "wrong").Code.Name);
            Assert.Equal("AccountNotActive", Refusal("inactive-user", "inactive-user-pw").Code.Name);
            Assert.Equal("AccountNotActive", Refusal("admin", "RemoteAuth_not-a-token").Code.Name);
            Assert.Equal("AlternativeServers", Refusal("[GimmeAlternativeAuthenticatorsAddress]", "").Code.Name);
        }

        [Fact]
        public void AnOldClientIsAskedToUpdate()
        {
            var fault = Assert.Throws<FaultException>(() => server.Open("admin", "admin").Service.Login("0.9"));
            Assert.Equal("AccountNotActive", fault.Code.Name);
        }

        [Fact]
        public void LogoutTakesTheUserOffline()
        {
            var id = AddUser(server, "leaving-user");
            var pushes = new CallbackRecorder();
            var admin = server.Login("admin", "admin", pushes);
            var service = server.Login("leaving-user", "leaving-user-pw");
            Assert.NotEqual(Status.Offline, admin.GetUserStatuses()[id]);

            service.Logout();

            ServerFixture.WaitUntil(() => admin.GetUserStatuses()[id] == Status.Offline, TimeSpan.FromSeconds(10));
            pushes.WaitFor(nameof(IUserCallback.OnStatusChanged), a => (string)a[0] == id && (Status)a[1] == Status.Offline);
        }

        [Fact]
        public void ASecondLoginEndsTheFirstSession()
        {
            AddUser(server, "twice-user");
            var first = new CallbackRecorder();
            server.Login("twice-user", "twice-user-pw", first);

            server.Login("twice-user", "twice-user-pw");

            first.WaitFor(nameof(IUserCallback.OnSessionTerminated));
        }

        [Fact]
        public void ServerCallerPassesFaultsOnAndReportsALostConnectionOnce()
        {
            var (client, service) = server.Open("admin", "admin");
            service.Login("1.0");
            var caller = new ServerCaller<IServiceMessenger>(service, s => s.IsAlive());
            var failures = 0;
            caller.CallFailed += () => failures++;

            Assert.Equal("admin", caller.Call(s => s.GetMySelf().Name).ReturnValue);
            Assert.Throws<FaultException>(() => caller.Call(s => s.Login("0.9")));
            client.Close();

            Assert.False(caller.Call(s => s.GetMySelf()).Success);
            Assert.False(caller.CallAsync(s => s.IsAlive()).Result.Success);
            Assert.Equal((true, 1), (caller.IsTerminated, failures));
        }
    }
}
