// Stand-in for BestHTTP's HTTPRequest: real HTTP over .NET's HttpClient, run on the thread pool. Its state, response,
// progress and callback reach the game only on the frame loop (Engine.Post), never inside Send. With streaming, the
// next fragment is read only after the previous one was delivered, so each frame brings at most one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Only Get and Post here; BestHTTP's HTTPMethods also has others such as Head, Put and Delete.
    /// </summary>
    public enum HTTPMethods { Get, Post }

    /// <summary>
    /// BestHTTP also has ConnectionTimedOut and TimedOut; this stub has neither, so an HttpClient
    /// timeout ends the request in Error.
    /// </summary>
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted }

    public delegate void OnRequestFinishedDelegate(HTTPRequest request, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest request, int downloaded, int length);

    /// <summary>An IEnumerator that runs until the request ends, for `yield return StartCoroutine(request)`.</summary>
    public class HTTPRequest : IEnumerator
    {
        readonly bool isKeepAlive, disableCache;
        List<KeyValuePair<string, string>> fields;
        long rangeFrom = -1;
        CancellationTokenSource cancel;

        public HTTPRequest(Uri uri) : this(uri, true, false, null)
        {
        }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, true, false, callback)
        {
        }

        public HTTPRequest(Uri uri, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            this.isKeepAlive = isKeepAlive;
            this.disableCache = disableCache;
            Callback = callback;
        }

        public Uri Uri { get; private set; }
        public OnRequestFinishedDelegate Callback;
        public OnDownloadProgressDelegate OnProgress;
        public HTTPMethods MethodType = HTTPMethods.Get;
        public bool UseStreaming;
        public int StreamFragmentSize = 4096;
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }

        /// <summary>The fields are sent as a url-encoded form.</summary>
        public void AddField(string name, string value)
        {
            if (fields == null) fields = new List<KeyValuePair<string, string>>();
            fields.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Asks for the bytes from this offset to the end.</summary>
        public void SetRangeHeader(int from)
        {
            rangeFrom = from;
        }

        /// <summary>Starts the request; a request that ran before (aborted or ended) is sent anew.</summary>
        public void Send()
        {
            if (cancel != null) cancel.Cancel();
            cancel = CancellationTokenSource.CreateLinkedTokenSource(HTTPManager.ResetToken);
            State = HTTPRequestStates.Queued;
            HTTPManager.running.Add(this);
            Response = null;

            var message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
            message.Headers.ConnectionClose = !isKeepAlive;
            if (disableCache) message.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
            if (fields != null) message.Content = new FormUrlEncodedContent(fields);
            if (rangeFrom >= 0) message.Headers.Range = new RangeHeaderValue(rangeFrom, null);
            HTTPManager.Log(message.Method + " " + Uri + (rangeFrom >= 0 ? " Range: bytes=" + rangeFrom + "-" : ""));

            HttpClient client = HTTPManager.Client;
            bool streaming = UseStreaming;
            int fragmentSize = StreamFragmentSize;
            CancellationToken token = cancel.Token;
            Task.Run(() => Run(client, message, streaming, fragmentSize, token));
        }

        /// <summary>
        /// BestHTTP calls the callback with the Aborted state; this stub does not. It cancels the
        /// send, so no later step reaches the callback, and only a queued or processing request is
        /// marked Aborted.
        /// </summary>
        public void Abort()
        {
            Dispose();
            if (State == HTTPRequestStates.Queued || State == HTTPRequestStates.Processing)
            {
                State = HTTPRequestStates.Aborted;
                HTTPManager.Log("aborted " + Uri);
            }
        }

        public void Dispose()
        {
            if (cancel != null) cancel.Cancel();
            HTTPManager.running.Remove(this);
        }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return State < HTTPRequestStates.Finished;
        }

        public void Reset()
        {
        }

        async Task Run(HttpClient client, HttpRequestMessage message, bool streaming, int fragmentSize, CancellationToken token)
        {
            try
            {
                using (HttpResponseMessage answer = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token))
                using (Stream body = await answer.Content.ReadAsStreamAsync(token))
                {
                    var response = new HTTPResponse(answer);
                    streaming = streaming && response.IsSuccess;
                    int length = (int)(answer.Content.Headers.ContentLength ?? -1);
                    var data = new MemoryStream();
                    byte[] buffer = new byte[streaming ? fragmentSize : 65536];
                    int read, downloaded = 0;
                    while ((read = await body.ReadAtLeastAsync(buffer, buffer.Length, false, token)) > 0)
                    {
                        downloaded += read;
                        int sofar = downloaded;
                        if (streaming)
                        {
                            byte[] fragment = buffer.AsSpan(0, read).ToArray();
                            await Deliver(token, () =>
                            {
                                response.AddFragment(fragment);
                                Response = response;
                                State = HTTPRequestStates.Processing;
                                if (OnProgress != null) OnProgress(this, sofar, length);
                                if (Callback != null) Callback(this, response);
                            });
                        }
                        else
                        {
                            data.Write(buffer, 0, read);
                            _ = Deliver(token, () => { if (OnProgress != null) OnProgress(this, sofar, length); });
                        }
                    }
                    if (!streaming) response.Data = data.ToArray();
                    response.IsStreamingFinished = streaming;
                    _ = Deliver(token, () => End(HTTPRequestStates.Finished, response, null));
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
            }
            catch (Exception e)
            {
                _ = Deliver(token, () => End(HTTPRequestStates.Error, null, e));
            }
        }

        void End(HTTPRequestStates state, HTTPResponse response, Exception e)
        {
            Response = response;
            State = state;
            HTTPManager.running.Remove(this);
            HTTPManager.Log(state + " " + Uri + (response != null ? " " + response.StatusCode + " " + response.Message : " " + e.Message));
            if (Callback != null) Callback(this, response);
        }

        /// <summary>Runs the action on the frame loop unless this send was cancelled meanwhile; the task ends once it ran.</summary>
        static Task Deliver(CancellationToken token, Action action)
        {
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Engine.Post(() =>
            {
                try
                {
                    if (!token.IsCancellationRequested) action();
                }
                finally
                {
                    done.TrySetResult();
                }
            });
            return done.Task.WaitAsync(token);
        }
    }
}
