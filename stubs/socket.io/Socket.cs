// Stand-in for the socket.io client plug-in (namespace socket.io): Socket.Connect, On for the system
// events and named events, Emit, IsConnected. It hands on to the NuGet package SocketIOClient; a URL
// whose host ends in ".example" goes to EXAMPLE_HOSTS_URL. Every callback runs on the frame loop
// (UnityPlayer.Post). Once the game closes a socket, its handlers are let go: nothing more arrives.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace socket.io
{
    public enum SystemEvents { connect, reconnect, disconnect, connectTimeOut }

    public class Socket
    {
        readonly SocketIOClient.SocketIO m_Client;
        readonly Dictionary<SystemEvents, List<Action<int>>> m_System = new Dictionary<SystemEvents, List<Action<int>>>();
        bool m_Closed;

        Socket(string url)
        {
            m_Client = new SocketIOClient.SocketIO(new Uri(Web.Resolve(url)), new SocketIOClient.SocketIOOptions { ConnectionTimeout = TimeSpan.FromSeconds(5) });
            m_Client.OnConnected += (s, e) => Raise(SystemEvents.connect, 0);
            m_Client.OnDisconnected += (s, e) => Raise(SystemEvents.disconnect, 0);
            m_Client.OnReconnectAttempt += (s, attempt) => Raise(SystemEvents.reconnect, attempt);
        }

        /// <summary>Starts connecting; the connect or connectTimeOut event tells how it went.</summary>
        public static Socket Connect(string url)
        {
            var socket = new Socket(url);
            socket.m_Client.ConnectAsync().ContinueWith(t => { if (t.IsFaulted || t.IsCanceled) socket.Raise(SystemEvents.connectTimeOut, 0); });
            return socket;
        }

        public bool IsConnected => !m_Closed && m_Client.Connected;

        public void On(SystemEvents e, Action callback) { On(e, (int _) => callback()); }

        public void On(SystemEvents e, Action<int> callback)
        {
            if (!m_System.TryGetValue(e, out var list)) m_System[e] = list = new List<Action<int>>();
            list.Add(callback);
        }

        /// <summary>A named event; the callback gets the JSON text of the event's first value.</summary>
        public void On(string name, Action<string> callback)
        {
            m_Client.On(name, ctx =>
            {
                string data = ctx.GetValue<JsonElement>(0).GetRawText();
                UnityPlayer.Post(() => { if (!m_Closed) callback(data); });
                return Task.CompletedTask;
            });
        }

        public void Emit(string name) { if (!m_Closed) m_Client.EmitAsync(name); }

        /// <summary>An event with one value (a JSON text is sent as its value).</summary>
        public void Emit(string name, object data) { if (!m_Closed) m_Client.EmitAsync(name, new[] { data }); }

        /// <summary>Closes the socket; no event of it reaches the game afterwards.</summary>
        public void Close()
        {
            m_Closed = true;
            m_Client.DisconnectAsync().ContinueWith(t => m_Client.Dispose());
        }

        void Raise(SystemEvents e, int value)
        {
            UnityPlayer.Post(() =>
            {
                if (m_Closed || !m_System.TryGetValue(e, out var list)) return;
                foreach (var callback in list.ToArray()) callback(value);
            });
        }
    }
}
