// Stand-in for the Google Play Games plugin's real-time multiplayer client. A room is two running copies of
// the program on this machine joined by a loopback TCP connection to the setting PLAYGAMES_ROOM (host:port,
// default localhost:47100): the copy that waits (listens) is participant "p1", the copy that joins "p2".
// Sockets run on a background thread; the room's state changes and every listener callback come on the
// engine's frames (Engine.Post). Frames on the wire: int32 length (little endian), kind byte, payload.
// As over the service's network, the joining copy hears first that the room connected: it sends its Ack from the
// frame in which its listener was told, and the waiting copy tells its own listener some frames after that Ack,
// so the joining copy's game is set up before the waiting copy's first message comes.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

namespace GooglePlayGames.BasicApi.RealTime
{
    public class RealTimeClient
    {
        enum Mode
        {
            QuickMatch,
            Wait,
            Join
        }

        enum State
        {
            Setup,
            Connected,
            PeerGone
        }

        const byte Hello = 1, Welcome = 2, Ack = 3, Reliable = 4, Unreliable = 5;
        const int WaitingCopyLagFrames = 20;

        sealed class Room
        {
            public RealTimeMultiplayerListener listener;
            public State state;
            public volatile bool closed;
            public TcpListener server;
            public TcpClient client;
            public NetworkStream stream;
            public Participant self, other;
            public bool pausedByUs;
        }

        Room room;
        Participant lastSelf;

        /// <summary>
        /// The three numbers are ignored here, unlike the plugin, which matches players by them.
        /// The room always has exactly two participants. The copy that finds no other copy already
        /// waiting becomes the waiting one.
        /// </summary>
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Start(Mode.QuickMatch, listener);
        }

        /// <summary>
        /// No player selection screen is shown here, unlike the plugin. This copy only waits for
        /// another copy to join, with no time limit.
        /// </summary>
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            Start(Mode.Wait, listener);
        }

        /// <summary>
        /// No invitation inbox is shown here, unlike the plugin. This copy joins whichever copy is
        /// waiting, and if none is, setup fails through OnRoomConnected(false).
        /// </summary>
        public void AcceptFromInbox(RealTimeMultiplayerListener listener)
        {
            Start(Mode.Join, listener);
        }

        // The service's waiting room covers the game until the room connects or the player comes back.
        public void ShowWaitingRoomUI()
        {
            Room r = room;
            if (r != null && r.state == State.Setup && !Engine.Paused)
            {
                PlayGamesPlatform.Log("waiting room shown");
                r.pausedByUs = true;
                Engine.Pause(true);
            }
        }

        public bool IsRoomConnected()
        {
            return room != null && room.state == State.Connected;
        }

        public Participant GetSelf()
        {
            return room != null ? room.self : lastSelf;
        }

        public List<Participant> GetConnectedParticipants()
        {
            List<Participant> participants = new List<Participant>();
            if (room != null && room.self != null)
            {
                participants.Add(room.self);
                if (room.state == State.Connected)
                {
                    participants.Add(room.other);
                }
            }
            participants.Sort();
            return participants;
        }

        public void SendMessage(bool reliable, string participantId, byte[] data)
        {
            Room r = room;
            if (r == null || r.state != State.Connected || r.other.ParticipantId != participantId)
            {
                PlayGamesPlatform.Log("message to " + participantId + " dropped: not in a room with them");
                return;
            }
            // Unreliable messages travel on the same TCP stream as reliable ones, so here they
            // always arrive, and in order. On the service they can be lost or reordered. The
            // receiver sees only the flag differ.
            Send(r, reliable ? Reliable : Unreliable, data);
        }

        static void Send(Room r, byte kind, byte[] data)
        {
            try
            {
                Write(r, kind, data);
            }
            catch (Exception e)
            {
                PlayGamesPlatform.Log("send failed: " + e.Message);
            }
        }

        public void LeaveRoom()
        {
            Room r = room;
            if (r == null)
            {
                return;
            }
            room = null;
            Close(r);
            PlayGamesPlatform.Log("left the room");
            bool setup = r.state == State.Setup;
            Engine.Post(() =>
            {
                EndWaitingRoom(r);
                if (setup)
                {
                    r.listener.OnRoomConnected(false);
                }
                r.listener.OnLeftRoom();
            });
        }

        void Start(Mode mode, RealTimeMultiplayerListener listener)
        {
            if (room != null)
            {
                Close(room);
            }
            Room r = room = new Room { listener = listener };
            Engine.Post(() =>
            {
                if (room == r)
                {
                    r.listener.OnRoomSetupProgress(20f);
                }
            });
            new Thread(() => Run(r, mode)) { IsBackground = true, Name = "PlayGames room" }.Start();
        }

        // Background thread: find or wait for the other copy, shake hands, then read its messages until it leaves.
        void Run(Room r, Mode mode)
        {
            string error;
            try
            {
                IPEndPoint endPoint = EndPoint();
                TcpClient client = null;
                TcpListener server = null;
                for (int attempt = 0; client == null && server == null; attempt++)
                {
                    if (mode != Mode.Wait)
                    {
                        client = TryConnect(endPoint);
                    }
                    if (client != null || mode == Mode.Join)
                    {
                        break;
                    }
                    try
                    {
                        server = new TcpListener(endPoint);
                        server.Start(1);
                    }
                    catch (SocketException) when (attempt < 10)
                    {
                        server = null;
                        Thread.Sleep(100 + 50 * attempt);
                    }
                }
                if (client == null && server == null)
                {
                    throw new IOException("no player waits at " + endPoint);
                }
                if (server != null)
                {
                    Adopt(r, () => r.server = server, server.Stop);
                    Engine.Post(() => PlayGamesPlatform.Log("waiting for a player at " + endPoint));
                    client = server.AcceptTcpClient();
                    server.Stop();
                }
                Adopt(r, () => r.client = client, client.Close);
                client.NoDelay = true;
                r.stream = client.GetStream();
                string name = Environment.GetEnvironmentVariable("PLAYGAMES_PLAYER") ?? "Player";
                if (server != null)
                {
                    string otherName = Expect(r, Hello);
                    Write(r, Welcome, Encoding.UTF8.GetBytes(name));
                    Expect(r, Ack);
                    Connected(r, new Participant("p1", name), new Participant("p2", otherName), WaitingCopyLagFrames);
                }
                else
                {
                    Write(r, Hello, Encoding.UTF8.GetBytes(name));
                    string otherName = Expect(r, Welcome);
                    Connected(r, new Participant("p2", name), new Participant("p1", otherName), 0);
                }
                while (true)
                {
                    byte kind;
                    byte[] data = Read(r, out kind);
                    Engine.Post(() =>
                    {
                        if (room == r && r.state == State.Connected)
                        {
                            r.listener.OnRealTimeMessageReceived(kind == Reliable, r.other.ParticipantId, data);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            if (r.closed)
            {
                return;
            }
            Close(r);
            Engine.Post(() => Ended(r, error));
        }

        void Connected(Room r, Participant self, Participant other, int framesLater)
        {
            Engine.Post(() =>
            {
                if (framesLater > 0)
                {
                    Connected(r, self, other, framesLater - 1);
                    return;
                }
                if (room != r || r.state != State.Setup)
                {
                    return;
                }
                r.self = lastSelf = self;
                r.other = other;
                r.state = State.Connected;
                PlayGamesPlatform.Log("room connected: " + self + " with " + other);
                EndWaitingRoom(r);
                r.listener.OnPeersConnected(new[] { other.ParticipantId });
                r.listener.OnRoomConnected(true);
                if (self.ParticipantId == "p2")
                {
                    Send(r, Ack, new byte[0]);
                }
            });
        }

        void Ended(Room r, string error)
        {
            if (room != r)
            {
                return;
            }
            if (r.state == State.Setup)
            {
                PlayGamesPlatform.Log("room setup failed: " + error);
                room = null;
                EndWaitingRoom(r);
                r.listener.OnRoomConnected(false);
            }
            else if (r.state == State.Connected)
            {
                PlayGamesPlatform.Log(r.other + " left the room");
                r.listener.OnPeersDisconnected(new[] { r.other.ParticipantId });
                r.state = State.PeerGone;
                // As on the service, the room no longer counts as connected when the participant's leaving is told.
                r.listener.OnParticipantLeft(r.other);
            }
        }

        static void EndWaitingRoom(Room r)
        {
            if (r.pausedByUs && Engine.Paused)
            {
                Engine.Pause(false);
            }
            r.pausedByUs = false;
        }

        // Hands a socket to the room, unless the room was left meanwhile.
        static void Adopt(Room r, Action keep, Action close)
        {
            lock (r)
            {
                if (r.closed)
                {
                    close();
                    throw new ObjectDisposedException("room");
                }
                keep();
            }
        }

        static void Close(Room r)
        {
            lock (r)
            {
                r.closed = true;
                if (r.server != null)
                {
                    r.server.Stop();
                }
                if (r.client != null)
                {
                    r.client.Close();
                }
            }
        }

        static IPEndPoint EndPoint()
        {
            string setting = Environment.GetEnvironmentVariable("PLAYGAMES_ROOM");
            if (string.IsNullOrEmpty(setting))
            {
                setting = "localhost:47100";
            }
            int colon = setting.LastIndexOf(':');
            IPAddress address = Dns.GetHostAddresses(setting.Substring(0, colon))
                .OrderBy(a => a.AddressFamily == AddressFamily.InterNetwork ? 0 : 1).First();
            return new IPEndPoint(address, int.Parse(setting.Substring(colon + 1)));
        }

        static TcpClient TryConnect(IPEndPoint endPoint)
        {
            TcpClient client = new TcpClient(endPoint.AddressFamily);
            try
            {
                client.Connect(endPoint);
                return client;
            }
            catch (SocketException)
            {
                client.Dispose();
                return null;
            }
        }

        static void Write(Room r, byte kind, byte[] payload)
        {
            byte[] frame = new byte[5 + payload.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, payload.Length + 1);
            frame[4] = kind;
            payload.CopyTo(frame, 5);
            lock (r.stream)
            {
                r.stream.Write(frame, 0, frame.Length);
            }
        }

        static byte[] Read(Room r, out byte kind)
        {
            byte[] header = new byte[5];
            r.stream.ReadExactly(header);
            int length = BinaryPrimitives.ReadInt32LittleEndian(header);
            if (length < 1 || length > (1 << 24))
            {
                throw new IOException("bad frame");
            }
            kind = header[4];
            byte[] payload = new byte[length - 1];
            r.stream.ReadExactly(payload);
            return payload;
        }

        static string Expect(Room r, byte kind)
        {
            byte got;
            byte[] payload = Read(r, out got);
            if (got != kind)
            {
                throw new IOException("unexpected frame " + got);
            }
            return Encoding.UTF8.GetString(payload);
        }
    }
}
