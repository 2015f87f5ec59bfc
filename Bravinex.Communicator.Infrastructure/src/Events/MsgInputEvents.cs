/*
 * Prism events the message input raises for typed text, chosen files as a list of strings, and
 * picked emoticons.
 */
using System.Collections.Generic;
using Prism.Events;
using Bravinex.Communicator.Infrastructure.Service;

namespace Bravinex.Communicator.Infrastructure.Events
{
    public class MsgInputEvents
    {
        public class TextChanged : PubSubEvent<string> {}

        public class FilesSelected : PubSubEvent<List<string>> { }

        public class EmoticonSelected : PubSubEvent<Emoticon>{}
    }
}
