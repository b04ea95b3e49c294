/*
 * Starts the FastChannelApi program in-process on a free loopback port, waits until it accepts
 * connections, then writes Parametros.xml into the test output directory pointing at it. xUnit
 * creates one instance per test class, so all its tests share this server and its order state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace IntegracaoApiFastChannel.Tests
{
    //Sobe o substituto da API FastChannel numa porta livre de 127.0.0.1 e grava o Parametros.xml que aponta para ele
    public class FastChannelFixture
    {
        public const string ClientSecret = "segredofastchannel";

        public string Url { get; }

        public FastChannelFixture()
        {
            // Port 0 gets a free port from the OS; stopping the listener releases it for the
            // server.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port;

            // A background thread, so the blocking server run never keeps the test process alive.
            new Thread(() => Assembly.Load("FastChannelApi").EntryPoint.Invoke(null, new object[] { new[] { "--urls", Url, "--contentRoot", AppContext.BaseDirectory } })) { IsBackground = true }.Start();

            // Up to 101 attempts 100 ms apart, about 10 seconds; at tentativa 100 the filter stops
            // catching and the SocketException fails the fixture.
            for (int tentativa = 0; ; tentativa++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Dispose();
                    break;
                }
                catch (SocketException) when (tentativa < 100)
                {
                    Thread.Sleep(100);
                }
            }

            GravarParametros(ClientSecret);
        }

        public void GravarParametros(string clientSecret)
        {
            var parametros = new Dictionary<string, string>
            {
                ["URLToken_FastChannel"] = Url + "/token",
                ["Grant_Type_FastChannel"] = "client_credentials",
                ["Client_ID_FastChannel"] = "jallenix",
                ["Client_Secret_FastChannel"] = clientSecret,
                ["Scope_FastChannel"] = "api",
                ["UrlFastCurrentStatus"] = Url + "/orders/{0}/current-status",
                ["UrlFastChannelPrices"] = Url + "/prices/",
                ["Subscription_Key_FastChannel"] = "chavefastchannel"
            };

            // One Parametro element per key, each with parametroKey and parametroValue children.
            new XElement("Parametros", parametros.Select(p => new XElement("Parametro", new XElement("parametroKey", p.Key), new XElement("parametroValue", p.Value))))
                .Save(Path.Combine(AppContext.BaseDirectory, "Parametros.xml"));
        }
    }
}
