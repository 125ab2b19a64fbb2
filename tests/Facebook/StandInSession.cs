using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FacebookDiscovery.Facebook;
using FacebookStub;
using Xunit;

namespace FacebookDiscovery.Tests.Facebook
{
    /// <summary>
    /// The client tests share static settings (server address, cookie folder), so they never run beside each other.
    /// </summary>
    [CollectionDefinition("FacebookStandIn", DisableParallelization = true)]
    public class FacebookStandInCollection
    {
    }

    /// <summary>
    /// A fresh Facebook stand-in on a free port, a fresh cookie folder, and the clients signed in against it.
    /// </summary>
    public abstract class StandInSession : IDisposable
    {
        protected readonly FacebookServer Server;
        private readonly string _cookieFolder;
        private readonly List<FacebookClient> _clients = new List<FacebookClient>();

        protected StandInSession()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new FacebookServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "facebook-data.xml"));
            Server.Start(port);
            FacebookClient.ServerAddress = Server.Address;
            _cookieFolder = Path.Combine(Path.GetTempPath(), "fbstandin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_cookieFolder);
            FacebookDiscoveryCache.CustomCookiePath = _cookieFolder;
        }

        /// <summary>
        /// Signs in and waits for the outcome; failure is the LogInFailed exception (null on success).
        /// </summary>
        protected FacebookClient SignIn(string email, string password, bool forceFullLogin, out Exception failure)
        {
            FacebookClient client = NewClient(email, password);
            client.ForceFullLogin = forceFullLogin;
            ManualResetEvent done = new ManualResetEvent(false);
            Exception failed = null;
            client.LogInProgress += progress => { if (progress == ELogInProgress.SignInComplete) done.Set(); };
            client.LogInFailed += ex => { failed = ex ?? new Exception(); done.Set(); };
            client.Login();
            Assert.True(done.WaitOne(20000), "sign-in did not finish");
            failure = failed;
            return client;
        }

        /// <summary>
        /// A client that is signed out when the test ends.
        /// </summary>
        protected FacebookClient NewClient(string email, string password)
        {
            FacebookClient client = new FacebookClient(email, password, ContactStatus.Online, "test-api-key", 0L);
            _clients.Add(client);
            return client;
        }

        protected FacebookClient SignIn(string email, string password)
        {
            Exception failure;
            FacebookClient client = SignIn(email, password, true, out failure);
            Assert.Null(failure);
            return client;
        }

        protected FacebookClient Alice()
        {
            return SignIn("alice@example.com", "alice-pass");
        }

        protected FacebookClient Bob()
        {
            return SignIn("bob@example.com", "bob-pass");
        }

        /// <summary>
        /// Waits until condition holds (checked every 50 ms), failing after 15 s.
        /// </summary>
        protected static void WaitUntil(Func<bool> condition, string what)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(15);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            foreach (FacebookClient client in _clients)
            {
                client.LogOut();
                File.Delete(FacebookDiscoveryCache.GetPath(client.User.Email + ".cookies"));
            }
            Server.Stop();
            FacebookDiscoveryCache.CustomCookiePath = string.Empty;
            FacebookClient.ServerAddress = null;
            try
            {
                Directory.Delete(_cookieFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
