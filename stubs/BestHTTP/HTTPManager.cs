// Stand-in for BestHTTP's HTTPManager, HTTPProxy and Logger: one HttpClient for all requests, sent straight
// or through the proxy that the host sets; at log level Information or lower each request and its end are printed.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        static HttpClient client;
        static HTTPProxy proxy;
        static CancellationTokenSource resetting = new CancellationTokenSource();
        internal static readonly HashSet<HTTPRequest> running = new HashSet<HTTPRequest>();

        public static Logger Logger { get; private set; } = new Logger();

        static HTTPManager()
        {
            Engine.Resetting += () =>
            {
                resetting.Cancel();
                resetting = new CancellationTokenSource();
                running.Clear();
                client = null;
                proxy = null;
                Logger = new Logger();
            };
        }

        /// <summary>Every request made after this is set goes through the proxy.</summary>
        public static HTTPProxy Proxy
        {
            get { return proxy; }
            set { proxy = value; client = null; }
        }

        /// <summary>For the host: requests sent whose end has not reached the frame loop yet.</summary>
        public static int RunningRequests { get { return running.Count; } }

        public static void Setup()
        {
            if (client == null)
                client = new HttpClient(new SocketsHttpHandler
                {
                    UseProxy = proxy != null,
                    Proxy = proxy == null ? null : new WebProxy(proxy.Address),
                });
        }

        internal static HttpClient Client { get { Setup(); return client; } }

        /// <summary>Cancelled when the engine resets, ending every running request.</summary>
        internal static CancellationToken ResetToken { get { return resetting.Token; } }

        internal static void Log(string line)
        {
            if (Logger.Level <= Logger.Loglevels.Information)
                Debug.Log("BestHTTP: " + line);
        }
    }

    public class HTTPProxy
    {
        public Uri Address { get; private set; }

        public HTTPProxy(Uri address)
        {
            Address = address;
        }
    }

    public class Logger
    {
        public enum Loglevels { All, Information, Warning, Error, Exception, None }

        public Loglevels Level = Loglevels.Warning;
    }
}
