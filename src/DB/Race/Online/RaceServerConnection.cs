/*
 * Runs a UDP session with a race server: authorization requests are resent from a timer until a
 * credentials chunk arrives or the tries run out, and the outcome is reported through onConnected.
 * Incoming datagrams are split into chunks on the socket callback and queued, then drained and
 * dispatched on each update, with chunks other than credentials forwarded to
 * onCustomChankReceived. Callers set the address with SetConnectionData and the IDs with
 * SetRaceData before calling BeginConenction. The client ID from the credentials chunk goes into
 * the header of every later request, and a single shared instance is kept through
 * GetLiveConnection and ReleaseLiveConnection.
 */
using DB.DNetwork;
using DB.Social;
using LanteTra;
using LanteTra.Develop;
using LanteTra.Net.Sockets;
using LanteTra.Utils;
using System;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace DB.Race.Online
{
    public class RaceServerConnection
    {
        /// <summary>
        /// Raised with false once the authorization tries are used up, or with true after a
        /// credentials chunk is parsed; waitConnection makes sure it fires at most once per
        /// BeginConenction.
        /// </summary>
        public event Action<bool> onConnected;
        public event Action<Chank> onCustomChankReceived;

        private RaceServerConnactionState connectingState;

        private UDP_Client udpClient;
        private Queue<Chank> chanksQueue;

        private Credentials credentials;
        private UpdatableObject updater;

        RequestBufferWriter authorizeBuffer;
        /// <summary>
        /// Holds a 6-byte header followed by the payload; SendRequest fills and sends it under a
        /// lock because it is reused for every request.
        /// </summary>
        byte[] sendBuffer;
        int raceID;
        int secretCode;
        int playerID;
        Timer connectionTimer;
        bool waitConnection;

        /// <summary>
        /// Counts authorization attempts since the last DisableConnectionRepeat; the seventh
        /// attempt gives up instead of sending.
        /// </summary>
        int autorizeTryCount;

        int lastRequestID = 1;
        /// <summary>
        /// Parsing cursor shared by DatagrammReceived and GetNextChank: the current datagram, its
        /// valid length and the offset of the next chunk.
        /// </summary>
        int datagrammLength;
        int currentDatagrammSeek;
        byte[] currentDatagramm;

        /// <summary>
        /// Also the size of a chunk header (one type byte and two length bytes), so fewer remaining
        /// bytes than this cannot start a chunk.
        /// </summary>
        const int responceDataOffset = 3; // Смещение игрвого ответа

        static RaceServerConnection active;

        /// <summary>
        /// Starts the updater right away, so queued chunks are drained on every update from
        /// construction on, even before a connection is begun.
        /// </summary>
        public RaceServerConnection()
        {
            connectingState = RaceServerConnactionState.notConnected;
            udpClient = new UDP_Client();
            chanksQueue = new Queue<Chank>(50);
            sendBuffer = new byte[256];
            credentials = new Credentials();

            udpClient.RegisterDatagrammHandler(DatagrammReceived);

            updater = new UpdatableObject(ProcessAllChanks, -1);
            updater.Enable();
        }

        public void SetConnectionData(IPAddress address, int port)
        {
            // Putting the state back to notConnected makes a running retry timer remove itself on
            // its next tick.
            connectingState = RaceServerConnactionState.notConnected;
            udpClient.Connect(address, port);
        }

        public void SetRaceData(int raceID, int playerID, int secretCode)
        {
            this.raceID = raceID;
            this.secretCode = secretCode;
            this.playerID = playerID;
        }

        /// <summary>
        /// Stops any earlier retry timer and resets the try count first, so each call starts again
        /// from attempt one; each timer tick then sends one request until the state leaves
        /// connectingToRaceServer.
        /// </summary>
        public void BeginConenction()
        {

            DisableConnectionRepeat();
            Debug.Log("Start server conenction");
            connectingState = RaceServerConnactionState.connectingToRaceServer;
            waitConnection = true;
            connectionTimer = new Timer(0.5f, () =>
              {
                  if (connectingState != RaceServerConnactionState.connectingToRaceServer)
                  {
                      connectionTimer.Remove();
                      return;
                  }
                  SendConnectionRequest();
              }, "requestRepeat", true, null);
        }


        private void DisableConnectionRepeat()
        {
            autorizeTryCount = 0;
            Debug.Log("Disable connection");
            if (connectionTimer != null)
            {
                connectionTimer.Remove();
                connectionTimer = null;
            }
        }

        /// <summary>
        /// Calls one to six send the race and player IDs; the seventh stops the retries and, if
        /// nobody has been told yet, raises onConnected(false).
        /// </summary>
        private void SendConnectionRequest()
        {
            Debug.Log("SendConnectREquest");
            if (authorizeBuffer == null)
            {
                authorizeBuffer = new RequestBufferWriter(30);
            }
            authorizeBuffer.Clear();


            autorizeTryCount++;
            if (autorizeTryCount > 6)
            {
                Debug.LogWarning("Server connection fauled!" + autorizeTryCount);
                DisableConnectionRepeat();
                if (waitConnection)
                {
                    waitConnection = false;
                    if (onConnected != null) onConnected(false);
                }
                return;
            }

            Debug.Log("Autorizetri try " + autorizeTryCount + " Race:" + raceID + " Player:" + playerID);
            authorizeBuffer.WriteInt(raceID);
            authorizeBuffer.WriteInt(playerID);
            SendRequest(RequestCode.autorization, authorizeBuffer);
        }




        /// <summary>
        /// Header layout: byte 0 is the request code, bytes 1 and 2 are the client ID low byte
        /// first, bytes 3 and 4 are fixed, byte 5 is the payload length. Example: client ID 300
        /// gives bytes 44 and 1.
        /// </summary>
        public void SendRequest(RequestCode code, RequestBufferWriter data)
        {
            lock (sendBuffer)
            {
                lastRequestID++;
                sendBuffer[0] = (byte)code;
                sendBuffer[1] = (byte)(credentials.clientID & 255);
                sendBuffer[2] = (byte)((credentials.clientID >> 8) & 255);
                sendBuffer[3] = 128;
                sendBuffer[4] = 235;

                int dataLength = data.length;
                sendBuffer[5] = (byte)(dataLength & 255);
                for (int i = 0; i < dataLength; i++)
                {
                    sendBuffer[6 + i] = data.rawBuffer[i];
                }

                udpClient.SendDatagramm(sendBuffer, 6 + dataLength);

            }
        }



        /// <summary>
        /// Resets the cursor to the start of the new datagram and queues chunks until GetNextChank
        /// returns null.
        /// </summary>
        private void DatagrammReceived(byte[] datagramm, int count)
        {
            currentDatagrammSeek = 0;
            currentDatagramm = datagramm;
            datagrammLength = count;

            Chank newChank = GetNextChank();

            while (newChank != null)
            {
                // Filled on the socket's thread, drained in the update: both sides lock it.
                lock (chanksQueue)
                {
                    chanksQueue.Enqueue(newChank);
                }
                newChank = GetNextChank(); // Пытаемся считать еще чанк
            }
        }

        /// <summary>
        /// A chunk's two-byte little-endian length counts its own 3-byte header. Example: bytes 5,
        /// 10, 0 start a type 5 chunk with a 7-byte payload at offset 3, and the next chunk starts
        /// at offset 10.
        /// </summary>
        private Chank GetNextChank()
        {
            try
            {
                int seek = currentDatagrammSeek;

                // Example: with 20 valid bytes, parsing stops once the cursor reaches 17, since no
                // complete header fits.
                if (seek >= datagrammLength - responceDataOffset) return null;

                int chankType = currentDatagramm[seek++];

                if (chankType == 0) return null; // если нулевой обозначает пустой чанк

                int chankLength = currentDatagramm[seek] + (currentDatagramm[seek + 1] << 8);
                seek += 2;

                if (chankLength == 0)
                {
                    Debug.LogError("Null size chank Type:" + chankType + " Position:" + seek + " / " + currentDatagramm.Length);
                    return null;
                }

                // Rejects lengths shorter than the header or longer than the bytes left; returning
                // null here also drops any chunks that follow in the datagram.
                if (chankLength < seek - currentDatagrammSeek || chankLength > datagrammLength - currentDatagrammSeek)
                {
                    Debug.LogError("Wrong size chank Type:" + chankType + " Size:" + chankLength + " Position:" + seek + " / " + datagrammLength);
                    return null;
                }

                Chank newChank = new Chank(chankType, currentDatagramm, seek, chankLength - (seek - currentDatagrammSeek));

                currentDatagrammSeek += chankLength; // Чанки в Host буффере распологаются последовательно, а не в виде отдельных буфферов
                //Приращиваем смещение к началу следующего чанка

                return newChank;
            }
            catch (Exception e)
            {
                // Any exception, such as reading past the buffer, is logged and ends parsing of
                // this datagram.
                Debug.LogError("Get next chank error! " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// The caught exception keeps one failing chunk from stopping the ones queued after it.
        /// </summary>
        void ProcessAllChanks(float dT)
        {
            // The queue is filled on the socket's thread. It stays locked until the buffers are
            // released, so no datagram's chunks come in between and lose their buffer unhandled.
            lock (chanksQueue)
            {
            while (chanksQueue.Count > 0)
            {
                var chank = chanksQueue.Dequeue(); // Вычитываем очередь чанков и обрабатываем каждый

                try
                {
                    ProcessChank(chank);
                }
                catch (Exception e)
                {
                    DevTools.Report("Chank process exception. ChankType: " + chank.chankType + ". Exp:" + e.Message, "Stack:" + e.StackTrace, ReportLevel.critical);
                    Metrics.LogEvent("issue", new MetricEventParam("chank", new MetricEventParam(chank.chankType.ToString(), e.Message)));

                    Metrics.LogError("ChankProcess exception " + e.Message, e.StackTrace);
                }
            }
            udpClient.ReleaseAllBuffers();
            }
        }

        /// <summary>
        /// A chunk other than credentials is dropped if nothing is subscribed to
        /// onCustomChankReceived.
        /// </summary>
        void ProcessChank(Chank chank)
        {
            switch ((CommonChankID)chank.chankType)
            {
                // Распознавание и обработка серверных чанков

                case CommonChankID.credentials:
                    ParceCredentials(chank);
                    break;

                default:
                    if (onCustomChankReceived != null) onCustomChankReceived(chank);
                    break;
            }
        }


        /// <summary>
        /// Ignored unless connecting. The state is not changed here, so a repeated credentials
        /// chunk re-reads the client ID, but waitConnection keeps onConnected(true) from firing
        /// twice.
        /// </summary>
        private void ParceCredentials(Chank chank)
        {
            if (connectingState != RaceServerConnactionState.connectingToRaceServer) return;
            DisableConnectionRepeat();
            credentials.clientID = chank.ReadShort();
            Debug.Log("Ololo. Авторизировались! " + credentials.clientID);
            if (waitConnection)
            {
                waitConnection = false;
                // The success event is handed to ExecuteAfterUpdate instead of being raised inside
                // the chunk loop, which runs with the queue locked.
                LanteTra.Application.ExecuteAfterUpdate(() =>
                {
                    if (onConnected != null) onConnected(true);
                });
            }
        }

        internal void Remove()
        {
            updater.Disable();
            udpClient.Remove();
        }



        /// <summary>
        /// Created on first request and shared until ReleaseLiveConnection; after a release the
        /// next call builds a new connection.
        /// </summary>
        public static RaceServerConnection GetLiveConnection()
        {
            if (active == null) active = new RaceServerConnection();
            return active;
        }

        public static void ReleaseLiveConnection()
        {
            if (active != null)
            {
                active.Remove();
                active = null;
            }
        }

    }

}
