/*
 * Times each WCF call on the server and appends one line per reply to "call log.log" in
 * ServerData.LogPath(). AfterReceiveRequest returns the current tick count, and WCF passes that
 * value back as correlationState to BeforeSendReply. BeforeSendReply then writes the elapsed time,
 * the operation name, the caller's identity and the remote address, separated by semicolons. A
 * single static logger is shared by every instance.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.IO;
using Bravinex.Communicator.Common.Tools;

namespace Bravinex.Communicator.Server.Extensions
{
    public class ServiceModelTimeTakenMessageInspector
       : IDispatchMessageInspector
    {
        private static SimpleLogger logger;
        static ServiceModelTimeTakenMessageInspector()
        {
            logger = new SimpleLogger(Path.Combine(ServerData.LogPath(), "call log.log"), true);
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            return DateTime.Now.Ticks;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            if (reply == null)
            {
                return;
            }

            // This cast relies on the long boxed by AfterReceiveRequest.
            long start = (long)correlationState;
            var timeTaken = new TimeSpan(DateTime.Now.Ticks - start);
            
            var nmsplit = reply.Headers.Action.Split('/');
            var remoteEndpoint = (OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty)?.Address;
            var userName = OperationContext.Current.ServiceSecurityContext.PrimaryIdentity.Name;

            // Only the seconds and milliseconds parts are written, so 1 min 2.5 s logs as 002:500.
            // The name is the last two action segments, so ".../IChat/Send" gives "IChat/Send".
            var msg = timeTaken.Seconds.ToString("000") + ":" + timeTaken.Milliseconds.ToString("000") + ";" + nmsplit.AsEnumerable().Reverse().Skip(1).Take(1).FirstOrDefault() + "/" + nmsplit.Last() + ";" + userName + ";" + remoteEndpoint;
            logger.LogMessage(msg);
        }
    }
}
