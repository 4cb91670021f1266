/*
 * Cuts an array into consecutive chunks of at most maxPacketSize elements, keeping their order.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElvoVel.Helpers
{
    internal class MessageSplitter
    {
        internal IEnumerable<MessageType[]> Split<MessageType>(MessageType[] message, int maxPacketSize)
        {
            var retVal = new List<MessageType[]>();

            // Seven elements with size 3 give chunks of 3, 3 and 1; an empty array gives no
            // chunks.
            for (int i = 0; i < message.Length; i += maxPacketSize)
            {
                retVal.Add(message.Skip(i).Take(maxPacketSize).ToArray());
            }

            return retVal;
        }
    }
}
