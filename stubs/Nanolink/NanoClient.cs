// Stand-in for the Nanolink network SDK and its match server, which can't be had here. It pairs two
// copies of the game on this machine over loopback TCP (127.0.0.1), on a port taken from the match
// key: the first to come waits, the second joins. It measures the round trip with pings, and with
// "time-machine" set it records a match so that load can play it back.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Nanolink {
    public static class NanoClient {
        /// <summary>One connection to a peer: matching, frames and the measured latency.</summary>
        public class Link {
            const byte DATA = 0, PING = 1, PONG = 2;
            internal const int IDLE = 0, MATCHING = 1, CONNECTED = 2, DISCONNECTED = 3;

            internal volatile int state;
            int attempt;
            float deadline;
            TcpListener listener;
            TcpClient client;
            ConcurrentQueue<byte[]> inbox = new ConcurrentQueue<byte[]>();
            Stopwatch clock = Stopwatch.StartNew();
            long lastPing = -1000;
            public long latency = -1;

            /// <summary>Matches with a peer that uses the same key; gives up after timeoutMs of engine time.</summary>
            public void connect(string key, int timeoutMs) {
                close();
                state = MATCHING;
                deadline = Time.realtimeSinceStartup + timeoutMs / 1000.0f;
                int port = 20000;
                foreach (char c in key) {
                    port = 20000 + (port * 31 + c) % 12000;
                }
                int id = attempt;
                new Thread(() => match(port, id)) { IsBackground = true }.Start();
            }

            void match(int port, int id) {
                while (current(id)) {
                    TcpClient joined = new TcpClient();
                    try {
                        joined.Connect(IPAddress.Loopback, port);
                        run(joined, id);
                        return;
                    } catch (SocketException) {
                        joined.Close();
                    }
                    try {
                        TcpListener waiting = new TcpListener(IPAddress.Loopback, port);
                        waiting.Start();
                        lock (this) {
                            if (id != attempt) {
                                waiting.Stop();
                                return;
                            }
                            listener = waiting;
                        }
                        TcpClient accepted = waiting.AcceptTcpClient();
                        waiting.Stop();
                        run(accepted, id);
                        return;
                    } catch (SocketException) {
                        Thread.Sleep(50);
                    } catch (ObjectDisposedException) {
                        return;
                    }
                }
            }

            bool current(int id) {
                lock (this) {
                    return id == attempt;
                }
            }

            void run(TcpClient peer, int id) {
                lock (this) {
                    if (id != attempt) {
                        peer.Close();
                        return;
                    }
                    client = peer;
                    client.NoDelay = true;
                    latency = -1;
                    state = CONNECTED;
                }
                try {
                    BinaryReader reader = new BinaryReader(peer.GetStream());
                    while (true) {
                        byte kind = reader.ReadByte();
                        byte[] data = reader.ReadBytes(reader.ReadInt32());
                        byte[] frame = new byte[data.Length + 1];
                        frame[0] = kind;
                        data.CopyTo(frame, 1);
                        inbox.Enqueue(frame);
                    }
                } catch (Exception) {
                    if (current(id)) {
                        state = DISCONNECTED;
                    }
                }
            }

            void poll() {
                if (state == MATCHING && Time.realtimeSinceStartup > deadline) {
                    disconnect();
                }
            }

            public bool isConnected() {
                poll();
                return state == CONNECTED;
            }

            public bool isDisconnect() {
                poll();
                return state == DISCONNECTED;
            }

            public void disconnect() {
                close();
                if (state != IDLE) {
                    state = DISCONNECTED;
                }
            }

            void close() {
                lock (this) {
                    attempt++;
                    if (listener != null) {
                        listener.Stop();
                        listener = null;
                    }
                    if (client != null) {
                        client.Close();
                        client = null;
                    }
                }
            }

            public void send(byte[] data) {
                write(DATA, data);
            }

            void write(byte kind, byte[] data) {
                lock (this) {
                    if (client == null || state != CONNECTED) {
                        return;
                    }
                    try {
                        BinaryWriter writer = new BinaryWriter(client.GetStream());
                        writer.Write(kind);
                        writer.Write(data.Length);
                        writer.Write(data);
                    } catch (Exception) {
                        state = DISCONNECTED;
                    }
                }
            }

            /// <summary>The next message from the peer, or null. Pings are sent and answered here.</summary>
            public byte[] receive() {
                if (isConnected() && clock.ElapsedMilliseconds - lastPing >= 1000) {
                    lastPing = clock.ElapsedMilliseconds;
                    write(PING, BitConverter.GetBytes(clock.Elapsed.Ticks));
                }
                byte[] frame;
                while (inbox.TryDequeue(out frame)) {
                    byte[] data = new byte[frame.Length - 1];
                    Array.Copy(frame, 1, data, 0, data.Length);
                    if (frame[0] == DATA) {
                        return data;
                    }
                    if (frame[0] == PING) {
                        write(PONG, data);
                    } else {
                        latency = (clock.Elapsed.Ticks - BitConverter.ToInt64(data, 0)) / 10;
                    }
                }
                return null;
            }
        }

        class Record {
            public float time;
            public bool self;
            public byte[] data;
        }

        static Link link = new Link();
        static Dictionary<string, string> settings = new Dictionary<string, string>();
        static int mode = -1;
        static List<Record> recording = new List<Record>();
        static int replayed;
        static float replayStart;

        /// <summary>Starts a session; mode 0 is playback. Clears the settings and the recording.</summary>
        public static void init(string appId, int initMode) {
            link.disconnect();
            link.state = initMode == 0 ? Link.DISCONNECTED : Link.IDLE;
            mode = initMode;
            settings.Clear();
            settings["time-scale"] = "25";
            recording.Clear();
            replayed = 0;
        }

        public static void config(string key, string value) {
            settings[key] = value;
        }

        public static int getInt(string key, int defaultValue) {
            int value;
            if (key == "mode") {
                return mode;
            }
            if (key == "latency") {
                return link.latency >= 0 ? (int)link.latency : defaultValue;
            }
            string text;
            if (settings.TryGetValue(key, out text) && int.TryParse(text, out value)) {
                return value;
            }
            return defaultValue;
        }

        /// <summary>Level matching pairs players of the same level whatever the connect mode.</summary>
        public static void connect(uint level, int connectMode, int timeoutMs) {
            UnityEngine.Debug.Log("NanoClient: connect level " + level + ", connect mode " + connectMode);
            link.connect("level:" + level, timeoutMs);
        }

        /// <summary>The empty group is the LAN; any other is a room code.</summary>
        public static void connect(string group, int timeoutMs) {
            link.connect(group == string.Empty ? "lan" : "group:" + group, timeoutMs);
        }

        public static bool isConnected() {
            return link.isConnected();
        }

        public static bool isDisconnect() {
            return link.isDisconnect();
        }

        public static void disconnect() {
            link.disconnect();
        }

        public static void send(byte[] data) {
            if (link.isConnected()) {
                record(true, data);
                link.send(data);
            }
        }

        /// <summary>
        /// The next message, or null. In playback it gives the recorded messages at their recorded
        /// times divided by the time-scale, with self set for the ones this player sent.
        /// </summary>
        public static byte[] receive(out bool self) {
            self = false;
            if (mode == 0) {
                if (replayed == recording.Count) {
                    return null;
                }
                float scale;
                if (!float.TryParse(settings["time-scale"], NumberStyles.Float, CultureInfo.InvariantCulture, out scale) || scale <= 0) {
                    scale = 1.0f;
                }
                Record next = recording[replayed];
                if ((next.time - recording[0].time) / scale > Time.realtimeSinceStartup - replayStart) {
                    return null;
                }
                replayed++;
                self = next.self;
                return next.data;
            }
            byte[] data = link.receive();
            if (data != null) {
                record(false, data);
            }
            return data;
        }

        static void record(bool self, byte[] data) {
            string timeMachine;
            if (settings.TryGetValue("time-machine", out timeMachine) && timeMachine == "true") {
                recording.Add(new Record { time = Time.realtimeSinceStartup, self = self, data = data });
            }
        }

        public static void save(string path) {
            using (BinaryWriter writer = new BinaryWriter(File.Create(path))) {
                writer.Write(recording.Count);
                foreach (Record r in recording) {
                    writer.Write(r.time);
                    writer.Write(r.self);
                    writer.Write(r.data.Length);
                    writer.Write(r.data);
                }
            }
        }

        public static void load(string path) {
            replayStart = Time.realtimeSinceStartup;
            if (!File.Exists(path)) {
                return;
            }
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path))) {
                for (int count = reader.ReadInt32(); count > 0; count--) {
                    recording.Add(new Record { time = reader.ReadSingle(), self = reader.ReadBoolean(), data = reader.ReadBytes(reader.ReadInt32()) });
                }
            }
        }
    }
}
