/*
 * Contract for a message connector: sources push messages in and sinks pull them out with a
 * timeout, each side passing itself and able to query message type and pending count.
 */
using System;

namespace Shared.DataStructures
{
    public interface IConnector
    {
        System.Type getInputMessageType();

        void pushMessage(object message, IConnector requestingSource);

        void pushMessages(object[] messages, IConnector requestingSource);

        int getWaitingMessagesCount(IConnector requestingSource);


        System.Type getOutputMessageType();

        object pullMessage(TimeSpan timeout, IConnector requestingSink);

        object[] pullMessages(int count, TimeSpan timeout, IConnector requestingSink);

        int getAvailableMessagesCount(IConnector requestingSink);

    }
}
