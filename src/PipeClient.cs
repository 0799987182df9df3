/*
 * Sends one line of text to the named pipe whose name PipeServer defines, either on a new thread
 * or on the caller's thread.
 */
using System.Threading;
using System.IO;
using System.IO.Pipes;

namespace SELVILOR.Printer
{
    public static class PipeClient
    {
        public static void SendMessage(string message, bool async = true)
        {
            if(async)
            {
                // The async path starts a fresh thread for each message and returns at once, so
                // the caller never sees connection or write errors, and messages sent close
                // together may arrive in any order.
                ParameterizedThreadStart method = new ParameterizedThreadStart(SendMessage_Impl);
                Thread thrd = new Thread(method);
                thrd.Start(message);
            }
            else
            {
                SendMessage_Impl(message);
            }//end-if
        }//end-method SendMessage

        private static void SendMessage_Impl(object message)
        {
            using (var client = new NamedPipeClientStream(PipeServer.PIPE_NAME))
            {
                // Connect with no timeout waits until a server is listening, so a synchronous call
                // blocks until one is.
                client.Connect();
                // Text goes out as UTF-16 (Encoding.Unicode) followed by a line ending, so the
                // reader needs the same encoding and reads one line per message.
                using (var writer = new StreamWriter(client, System.Text.Encoding.Unicode))
                {
                    writer.WriteLine(message.ToString());
                    writer.Flush();
                }//end-using
            }//end-using
        }//end-method SendMessage_Impl
    }//end-class PipeClient
}//end-namespace WF.Printer
