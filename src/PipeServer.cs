/*
 * Accepts text messages from clients over a named pipe, keeping several listening pipe instances
 * open so that clients can connect at the same time. When a client connects, its instance is read
 * to the end, cleaned of tabs, line breaks and nulls, and wrapped in a Message. The Message is
 * appended to a list guarded by syncMsg, a replacement listener is started, and OnMessageReceived
 * handlers get the message id on a new thread. Waiting listeners are tracked in a list guarded by
 * syncSrv. Callers use either the static Instance, through CreateServer, DequeueMessage and
 * DestroyServer, or an object of their own.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using WF.SDK.Common;

namespace SELVILOR.Printer
{
    /// <summary>
    /// Handlers receive only the message id; the message stays queued until Peek or Dequeue fetches
    /// it.
    /// </summary>
    public delegate void MessageReceivedHandler(MessageReceivedArgs args);

    public class PipeServer : IDisposable
    {
        public const string PIPE_NAME = "99073F34DF414861970DC35690876B7E";

        public bool IsDisposed { get; private set; } = false;

        public int MessagesReceivedCount { get; private set; } = 0;

        /// <summary>
        /// Null until CreateServer runs and again after DestroyServer.
        /// </summary>
        public static PipeServer Instance { get; private set; }

        /// <summary>
        /// A second call while an instance exists is ignored, so its callback, encoding and count
        /// have no effect.
        /// </summary>
        public static void CreateServer(MessageReceivedHandler callback, Encoding enc, bool autoStart = true, int serverCount = 3)
        {
            if (Instance != null)
                return;

            Instance = new PipeServer(callback, enc, autoStart, serverCount);
        }

        /// <summary>
        /// Returns null when no instance exists or the queue is empty; otherwise it removes and
        /// returns the oldest message.
        /// </summary>
        public static Message DequeueMessage()
        {
            if (Instance == null)
                return null;

            return Instance.Dequeue();
        }

        public static void DestroyServer()
        {
            if (Instance == null)
                return;

            Instance.Dispose();
            Instance = null;
        }

        public event MessageReceivedHandler OnMessageReceived;

        /// <summary>
        /// Counts listeners still waiting for a client. Each connection removes one, and
        /// OnClientConnected then tries to add a replacement.
        /// </summary>
        public bool IsStarted => servers.Count > 0;

        public int ServerCount => servers.Count;

        /// <summary>
        /// syncMsg guards messages and MessagesReceivedCount, and syncSrv guards servers.
        /// </summary>
        private object syncMsg = new object(), syncSrv = new object();
        private List<Message> messages = new List<Message>();
        private List<NamedPipeServerStream> servers = new List<NamedPipeServerStream>();

        /// <summary>
        /// Both constructors overwrite this through the second constructor, so the initial value is
        /// never used for reading.
        /// </summary>
        Encoding encoding = Encoding.UTF7;

        /// <summary>
        /// Creates a stopped server that reads UTF-16 text and has no handler; call ServerStart to
        /// begin listening.
        /// </summary>
        public PipeServer() : this(null, Encoding.Unicode, false)
        {
        }

        public PipeServer(MessageReceivedHandler callback, Encoding enc, bool autoStart = true, int serverCount = 3)
        {
            encoding = enc;

            OnMessageReceived += callback;

            if (autoStart)
                ServerStart(serverCount);
        }

        /// <summary>
        /// Does nothing while listeners exist, so it cannot enlarge a running set. A count of 0
        /// starts none, and a negative count makes Enumerable.Range throw.
        /// </summary>
        public void ServerStart(int serverCount = 3)
        {
            if (IsDisposed)
                throw new ApplicationException("Pipe Server Instance has been disposed.");

            if (IsStarted)
                return;

            Enumerable.Range(1, serverCount).ToList().ForEach(i => ServerStart_Priv());
        }

        /// <summary>
        /// Builds one message-mode pipe instance with 4096-byte in and out buffers. Everyone gets
        /// read and write access, while SYSTEM and the current user get full control.
        /// MaxAllowedServerInstances lets any number of instances share PIPE_NAME. Requesting
        /// ChangePermissions lets SetAccessControl apply ps again to the created handle.
        /// </summary>
        private NamedPipeServerStream CreateServer_Priv()
        {
            int bufLen = 0x1000; // Using 4096 bytes.
            PipeSecurity ps = new PipeSecurity();
            SecurityIdentifier si = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

            ps.AddAccessRule(new PipeAccessRule(si, PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule("SYSTEM", PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

            using (WindowsIdentity current = WindowsIdentity.GetCurrent())
            {
                if (current.User != null)
                    ps.AddAccessRule(new PipeAccessRule(current.User, PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
            }

            NamedPipeServerStream newPipe = new NamedPipeServerStream(PIPE_NAME, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Message, PipeOptions.Asynchronous, bufLen, bufLen, ps, System.IO.HandleInheritability.None, PipeAccessRights.ChangePermissions);

            newPipe.SetAccessControl(ps);

            return newPipe;
        }

        /// <summary>
        /// Any exception while creating or arming a listener is swallowed, which leaves ServerCount
        /// one lower than requested.
        /// </summary>
        private void ServerStart_Priv()
        {
            if (IsDisposed)
                return;

            try
            {
                NamedPipeServerStream pipeStrm = CreateServer_Priv();

                // The stream is added before the wait starts, so a callback that completes at once
                // can find it and remove it.
                lock (syncSrv)
                {
                    servers.Add(pipeStrm);
                }

                pipeStrm.BeginWaitForConnection(OnClientConnected, pipeStrm);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs when a client connects, or when the wait ends because the stream was disposed;
        /// EndWaitForConnection then throws and the catch block discards the stream.
        /// </summary>
        private void OnClientConnected(IAsyncResult iar)
        {
            Message msg = null;

            try
            {
                NamedPipeServerStream NamedPipeStrm = (NamedPipeServerStream)iar.AsyncState;

                NamedPipeStrm.EndWaitForConnection(iar);

                lock (syncSrv)
                {
                    servers.Remove(NamedPipeStrm);
                }

                // ReadToEnd returns only after the client closes its end, so each connection
                // carries exactly one message. Disposing the reader also closes the pipe, so the
                // later DestroyServerStream steps fail quietly.
                using (var sr = new System.IO.StreamReader(NamedPipeStrm, encoding))
                {
                    // Read request from client.
                    string textRecv = sr.ReadToEnd();

                    // Strip unwanted chars
                    textRecv = Regex.Replace(textRecv, @"\t|\n|\r|\0", "");

                    // For example, a received "A\tB\r\n" becomes the text "AB".
                    msg = new Message(textRecv);
                }

                DestroyServerStream(NamedPipeStrm);
            }
            catch (Exception)
            {
                NamedPipeServerStream strm = (NamedPipeServerStream)iar.AsyncState;
                lock (syncSrv)
                {
                    servers.Remove(strm);
                }
                DestroyServerStream(strm);
            }
            finally
            {
                try
                {
                    // A replacement is started whether the read succeeded or failed, keeping the
                    // listener count steady; after Dispose, ServerStart_Priv returns at once.
                    ServerStart_Priv();
                }
                catch (Exception)
                {
                }

                try
                {
                    // Only a fully read message is counted, queued and announced. Queueing comes
                    // before the event, so a handler can Dequeue the message by its id.
                    if (msg != null)
                    {
                        lock (syncMsg)
                        {
                            this.MessagesReceivedCount++;
                        }
                        EnqueueMessage(msg);
                        RaiseEvent_Priv(msg.Id);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public int MessageCount => messages.Count;

        /// <summary>
        /// Messages added here directly neither raise the event nor count toward
        /// MessagesReceivedCount.
        /// </summary>
        public void EnqueueMessage(Message msg)
        {
            lock (syncMsg)
            {
                messages.Add(msg);
            }
        }

        /// <summary>
        /// Returns the oldest message without removing it; the nested lock on syncMsg is reentrant
        /// for the same thread.
        /// </summary>
        public Message Peek()
        {
            lock (syncMsg)
            {
                if (messages.Count == 0)
                    return null;

                return Peek(messages[0].Id);
            }
        }

        public Message Peek(Guid id)
        {
            lock (syncMsg)
            {
                return messages.FirstOrDefault(i => i.Id == id);
            }
        }

        public Message Dequeue()
        {
            lock (syncMsg)
            {
                if (messages.Count == 0)
                    return null;

                return Dequeue(messages[0].Id);
            }
        }

        /// <summary>
        /// An unknown id returns null and leaves the queue unchanged.
        /// </summary>
        public Message Dequeue(Guid id)
        {
            lock (syncMsg)
            {
                Message result = Peek(id);

                if (result != null)
                    messages.Remove(result);

                return result;
            }
        }

        /// <summary>
        /// Each message gets its own thread, so handlers for different messages may run
        /// concurrently and finish in any order.
        /// </summary>
        private void RaiseEvent_Priv(Guid msgId)
        {
            ParameterizedThreadStart start = new ParameterizedThreadStart(RaiseEvent_Impl);
            System.Threading.Thread thread = new System.Threading.Thread(start);
            thread.Start(msgId);
        }

        private void RaiseEvent_Impl(object msgId)
        {
            if (msgId is Guid)
            {
                Guid id = (Guid)msgId;

                // Copying the delegate keeps a concurrent Dispose from nulling it between the
                // check and the call. A handler that throws stops the later handlers in the list,
                // and the exception is swallowed.
                MessageReceivedHandler handler = OnMessageReceived;
                if (handler != null)
                {
                    var args = new MessageReceivedArgs(id);
                    try
                    {
                        handler(args);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reports the member named State of the first waiting listener, read through ObjectHelper.
        /// Any exception, including calling ToString on a null result, yields "Error".
        /// </summary>
        public string State
        {
            get
            {
                if (IsDisposed)
                    return "Disposed";

                if (servers.Count == 0)
                    return "NotCreated";

                try
                {
                    return ObjectHelper.GetMember<object>(servers[0], "State", null).ToString();
                }
                catch
                {
                    return "Error";
                }
            }
        }

        /// <summary>
        /// IsDisposed is set first so that callbacks which run during teardown start no replacement
        /// listeners. The loop walks a copy because removing from servers while enumerating it
        /// would throw. Disposing a waiting stream ends its wait, and its callback then takes the
        /// catch path.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;

            // Trying to destroy all servers.
            try
            {
                lock (syncSrv)
                {
                    servers.ToList().ForEach(i => {
                        try
                        {
                            servers.Remove(i);
                            DestroyServerStream(i);
                        }
                        catch
                        {
                        }
                    });
                }
            }
            catch
            {
            }

            try
            {
                try
                {
                    OnMessageReceived = null;
                    // After this the queue is gone, so queue methods and MessageCount on this
                    // instance throw, and unread messages are dropped.
                    messages = null;
                }
                catch
                {
                }
            }
            finally
            {
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Each step is guarded on its own, so a failing Disconnect, as on a stream that never
        /// connected or is already closed, still lets Close and Dispose run.
        /// </summary>
        private void DestroyServerStream(NamedPipeServerStream strm)
        {
            try
            {
                strm.Disconnect();
            }
            catch (Exception)
            {
            }

            try
            {
                strm.Close();
            }
            catch (Exception)
            {
            }

            try
            {
                strm.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
