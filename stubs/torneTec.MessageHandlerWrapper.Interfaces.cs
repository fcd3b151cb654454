// Stand-in for the host's message handler wrapper interface (torneTec.MessageHandlerWrapper.Interfaces).
namespace torneTec.MessageHandlerWrapper.Interfaces
{
    public interface IMessageHandlerWrapper { }
}
