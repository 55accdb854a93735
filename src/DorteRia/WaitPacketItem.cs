/*
 * Holds one deferred request's data, packet type and callbacks while AccessToken waits for a
 * token.
 */
namespace DorteRia
{
    public class WaitPacketItem
    {
        public string data;
        public NetworkManager.E_Packet ePacket;
        public NetworkManager.DelegateOnReceive onReceive;
        public NetworkManager.DelegateOnSuccess onSuccess;
        public NetworkManager.DelegateOnFail onFail;
    }
}
