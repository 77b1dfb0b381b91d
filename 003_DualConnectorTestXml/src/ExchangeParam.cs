/*
 * Holds the state of a single exchange: the chosen operation, a new DCLink, new request and
 * response packets, and the time the object was created.
 */
using System;
using DualConnector;

namespace DualConnectorTestXml
{
    class ExchangeParam
    {
        public DCLink PulsarLink { get; private set; }
        public ISAPacket Request { get; private set; }
        public ISAPacket Response { get; private set; }
        public DateTime DateTimeStart;
        public SAOperation Operation { get; private set; }

        public ExchangeParam(SAOperation operation)
        {
            Operation = operation;
            PulsarLink = new DCLink();
            Request = new SAPacket();
            Response = new SAPacket();
            DateTimeStart = DateTime.Now;
        }
    }
}
