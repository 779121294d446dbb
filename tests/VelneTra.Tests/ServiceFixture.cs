/*
 * Each test gets its own temporary folder as HOME and XDG_CONFIG_HOME, a nulled Setting instance,
 * a service freshly loaded on ports 8731 and 8732, and a demo session with a new client. Dispose
 * stops the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using VelneTra.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelneTra.Tests
{
    /// <summary>
    /// Starts the stand-in service on the ports App.config names, and gives each test a fresh settings folder.
    /// </summary>
    public abstract class ServiceTest : IDisposable
    {
        protected readonly string Folder = Directory.CreateTempSubdirectory("velnetra").FullName;
        HttpListener listener;

        protected ServiceTest()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
            Environment.SetEnvironmentVariable("HOME", Folder);
            typeof(Setting).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            StartService(Path.Combine(AppContext.BaseDirectory, "data"));
            UserSession.Current = new UserSession { Login = "demo", Credentials = "demo" };
            RequestClient.GetInstance(true);
        }

        protected void StartService(string data)
        {
            // Stopping first lets a test restart on other data, since both ports can be held by
            // only one listener at a time.
            StopService();
            listener = Service.Start(8731, 8732, data);
        }

        protected void StopService()
        {
            listener?.Stop();
            listener = null;
        }

        public void Dispose()
        {
            StopService();
        }
    }
}
