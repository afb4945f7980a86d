// Stand-in for the #SNMP library (namespace Lextm.SharpSnmpLib.Messaging), which no registry here
// serves: an SNMP v1/v2c SetRequest sent over UDP and the agent's GetResponse decoded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Lextm.SharpSnmpLib.Messaging
{
    public static class Messenger
    {
        private static int requestId = new Random().Next(1, int.MaxValue / 2);

        public static int NextRequestId
        {
            get { return Interlocked.Increment(ref requestId); }
        }
    }

    public interface ISnmpMessage
    {
        Scope Scope { get; }
    }

    public sealed class Scope
    {
        internal Scope(Pdu pdu)
        {
            this.Pdu = pdu;
        }

        public Pdu Pdu { get; private set; }
    }

    public sealed class Pdu
    {
        internal Pdu(int requestId, Integer32 errorStatus)
        {
            this.RequestId = requestId;
            this.ErrorStatus = errorStatus;
        }

        internal int RequestId { get; private set; }

        /// <summary>0 when the agent did what was asked, else the SNMP error code.</summary>
        public Integer32 ErrorStatus { get; private set; }
    }

    public sealed class SetRequestMessage
    {
        private readonly byte[] bytes;
        private readonly int requestId;

        public SetRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
        {
            if (version == VersionCode.V3)
            {
                throw new NotSupportedException("SNMP v3 needs the user-based security model (USM), which this stand-in does not implement; use v1 or v2c.");
            }

            this.requestId = requestId;
            var pdu = Ber.Encode(
                0xA3,
                Ber.EncodeInteger(0x02, requestId)
                    .Concat(Ber.EncodeInteger(0x02, 0))
                    .Concat(Ber.EncodeInteger(0x02, 0))
                    .Concat(Ber.Encode(0x30, variables.SelectMany(variable => variable.ToBytes()).ToArray()))
                    .ToArray());
            this.bytes = Ber.Encode(
                0x30,
                Ber.EncodeInteger(0x02, (int)version).Concat(community.ToBytes()).Concat(pdu).ToArray());
        }

        /// <summary>
        /// Sends the request to the agent and waits up to timeout milliseconds (0: without end)
        /// for the response that carries this request's id.
        /// </summary>
        public ISnmpMessage GetResponse(int timeout, IPEndPoint receiver)
        {
            using (var socket = new Socket(receiver.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.ReceiveTimeout = timeout;
                socket.Connect(receiver);
                socket.Send(this.bytes);
                var buffer = new byte[65536];
                while (true)
                {
                    // A reply that does not come within the timeout ends Receive with a
                    // SocketException in this stub, whereas the #SNMP library's GetResponse throws
                    // its own TimeoutException.
                    var count = socket.Receive(buffer);
                    var response = ResponseMessage.Decode(buffer.Take(count).ToArray());
                    if (response.Scope.Pdu.RequestId == this.requestId)
                    {
                        return response;
                    }
                }
            }
        }
    }

    internal sealed class ResponseMessage : ISnmpMessage
    {
        private ResponseMessage(Scope scope)
        {
            this.Scope = scope;
        }

        public Scope Scope { get; private set; }

        // Message: SEQUENCE { version, community, GetResponse-PDU { request-id, error-status, ... } }
        internal static ResponseMessage Decode(byte[] data)
        {
            byte tag;
            var position = 0;
            var message = Ber.Read(data, ref position, out tag);
            position = 0;
            Ber.Read(message, ref position, out tag);
            Ber.Read(message, ref position, out tag);
            var pdu = Ber.Read(message, ref position, out tag);
            if (tag != 0xA2)
            {
                throw new InvalidOperationException(string.Format("Expected a GetResponse PDU, got tag 0x{0:X2}", tag));
            }

            position = 0;
            var requestId = Ber.DecodeInteger(Ber.Read(pdu, ref position, out tag));
            var errorStatus = Ber.DecodeInteger(Ber.Read(pdu, ref position, out tag));
            // Only the request id and error status are kept from the response in this stub. The
            // variable bindings, which the library's PDU exposes, are not decoded.
            return new ResponseMessage(new Scope(new Pdu(requestId, new Integer32(errorStatus))));
        }
    }
}
