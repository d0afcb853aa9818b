/*
 * Exchanges UDP datagrams with one server endpoint using the socket's asynchronous calls. Connect
 * binds the socket to any local port and starts a receive loop. Every completed receive hands its
 * buffer to the registered handler and starts the next receive with another buffer. Received
 * buffers are recycled only when ReleaseAllBuffers moves them back to the free queue, so a
 * handler's buffer keeps its data until then. Remove marks the client removed and closes the
 * socket, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Net.Sockets;
using System.Net;
using LanteTra.Develop;

namespace LanteTra.Net.Sockets
{
    public class UDP_Client
    {
        /// <summary>
        /// The most recently constructed client; each new UDP_Client replaces it.
        /// </summary>
        public static UDP_Client currentClient
        {
            get;
            private set;
        }

        uint secretKey;
        IPEndPoint localEndPoint, serverEndpoint, receivedEndpoint;
        Socket socket;
        /// <summary>
        /// Called on the socket's callback thread with the buffer and the number of bytes received.
        /// </summary>
        Action<byte[], int> datagrammReceived;
                
        byte[] currentReceiveBuffer;

        /// <summary>
        /// freeBufferQueue also serves as the lock for both queues.
        /// </summary>
        Queue<byte[]> freeBufferQueue;
        Queue<byte[]> usedBufferQueue;

        public UDP_Client()
        {
            currentClient = this;
        }

        public UDP_Client SetSecretKey(uint secretKey)
        {
            this.secretKey = secretKey;
            return this;
        }

        public void RegisterDatagrammHandler(Action<byte[], int> datagrammReceived)
        {
            this.datagrammReceived = datagrammReceived;
        }

        public void Connect(IPAddress address, int port)
        {
            localEndPoint = new IPEndPoint(IPAddress.Any, 0);
            serverEndpoint = new IPEndPoint(address, port);
            // Filled with the sender of each received datagram (EndReceiveFrom needs one to fill).
            receivedEndpoint = new IPEndPoint(IPAddress.Any, 0);
            
            // Only the first Connect creates and binds the socket and starts receiving; later
            // calls only change the endpoints, so sends go to the new server.
            if (socket == null)
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.Bind(localEndPoint);
                StartReceive();                
            }            
        }

        public bool removed
        {
            get;
            private set;
        }
        /// <summary>
        /// Calling Remove twice throws.
        /// </summary>
        public void Remove()
        {
            if (removed)
                throw new Exception("Remove already removed soket");

            removed = true;
            socket.Close();
        }

        /// <summary>
        /// Sends asynchronously; data must not be changed until the send completes.
        /// </summary>
        public void SendDatagramm(byte[] data, int count)
        {
            socket.BeginSendTo(data, 0, count, SocketFlags.None, serverEndpoint, DatagrammSended, null);
        }

        

        void DatagrammSended(IAsyncResult ar)
        {
            int sensedBites = socket.EndSendTo(ar);
        }

        void StartReceive()
        {
            // Prepares 50 buffers of 1024 bytes, so receives can reuse them before any new
            // allocation.
            freeBufferQueue = new Queue<byte[]>(50);
            usedBufferQueue = new Queue<byte[]>(50);

            for (int i = 0; i < 50; i++)
            {
                freeBufferQueue.Enqueue(new byte[1024]);
            }

            SwitchSoketToReceive();
        }

        void SwitchSoketToReceive()
        {
            if (removed)
                return;

            // The buffer queues are shared by the socket's thread and the game's update (ReleaseAllBuffers).
            lock (freeBufferQueue)
            {
                if (freeBufferQueue.Count > 0)
                {
                    currentReceiveBuffer = freeBufferQueue.Dequeue();
                }
                else
                {
                    // When no free buffer is left a new one is allocated; ReleaseAllBuffers later
                    // adds it to the pool.
                    currentReceiveBuffer = new byte[1024];
                }
            }
            EndPoint endPoint = (EndPoint)serverEndpoint;
            socket.BeginReceiveFrom(currentReceiveBuffer, 0, 1024, SocketFlags.None, ref endPoint, DatagrammReceived, null);
        }

        public void ReleaseAllBuffers()
        {
            lock (freeBufferQueue)
            {
                //освобождение всех буферов
                while (usedBufferQueue.Count > 0)
                {
                    freeBufferQueue.Enqueue(usedBufferQueue.Dequeue());
                }

                //подчистка -  через очередь чищу. для уменьшения аллокаций
                for (int i = freeBufferQueue.Count; i > 256; i--)
                {//оставляем 256 буферов - это 256 кб. не вопрос
                    // Free buffers beyond 256 are dropped, leaving 256 buffers of 1 KB each.
                    freeBufferQueue.Dequeue();
                }
            }
        }

        void DatagrammReceived(IAsyncResult ar)
        {
            int size = 0;
            // After Remove the socket is closed and its pending receive ends here: nothing to read.
            if (removed)
                return;
            EndPoint endPoint = (EndPoint)receivedEndpoint;
            try
            {
                // A SocketException is reported below; in every case finally starts the next
                // receive, so one bad datagram does not stop receiving.
                size = socket.EndReceiveFrom(ar, ref endPoint);

                if (size > 0)
                {
                    if (removed)
                        return;

                    // The handler must copy or finish with the data before ReleaseAllBuffers runs,
                    // since that may hand the buffer to a later receive.
                    datagrammReceived(currentReceiveBuffer, size);

                    // Marked used only once the handler has taken its data, so a ReleaseAllBuffers
                    // that runs meanwhile cannot free it before the data read from it is handled.
                    lock (freeBufferQueue)
                    {
                        usedBufferQueue.Enqueue(currentReceiveBuffer);
                    }
                }
            }
            catch (SocketException se)
            {
                DevTools.Report("Soket error " + se, string.Empty, ReportLevel.error);
            }
            finally
            {
                SwitchSoketToReceive();
            }
        }
    }
}
