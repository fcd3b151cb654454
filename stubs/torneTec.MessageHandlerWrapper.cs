// Stand-in for the host's message handler wrapper (torneTec.MessageHandlerWrapper): messages go to standard error.
using System;
using torneTec.MessageHandlerWrapper.Interfaces;

namespace torneTec.MessageHandlerWrapper
{
    public class MessageHandlerWrapperFactory
    {
        public IMessageHandlerWrapper Create(int moduleNumber, int subModuleNumber, Func<string> displayNameProvider)
        {
            return new MessageWriter(displayNameProvider);
        }
    }

    /// <summary>Writes each message to standard error after the current display name.</summary>
    public class MessageWriter : IMessageHandlerWrapper
    {
        private readonly Func<string> displayNameProvider;

        public MessageWriter(Func<string> displayNameProvider)
        {
            this.displayNameProvider = displayNameProvider;
        }

        public void Write(string message)
        {
            Console.Error.WriteLine("{0}: {1}", displayNameProvider(), message);
        }
    }
}
