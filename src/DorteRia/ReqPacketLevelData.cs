using System;

namespace DorteRia
{
    /// <summary>
    /// 요청 패킷.
    /// json 형식으로 변환되서 서버에 전송됩니다.
    /// </summary>
    [Serializable]
    public class ReqPacketLevelData : ReqPacketBase
    {
        /// <summary>
        /// Field names become JSON keys, so renaming them changes the request.
        /// </summary>
        public string cmd;
        public string table;
        public PacketLevelDataParam param;
    }
}
