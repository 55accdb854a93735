using System;
using System.Collections.Generic;

namespace DorteRia
{
    /// <summary>
    /// 응답 패킷.
    /// 서버가 준 json 형식을 파싱해 서 저장합니다.
    /// 
    /// {"user":{"uid":2048, "jewel":15},"game":[{"gid":1,"level":1,"star":2},{"gid":2,"level":2,"star":2},{"gid":3,"level":3,"star":1}]}
    /// </summary>
    [Serializable]
    public class ResPacketLevelData : ResPacketBase
    {
        /// <summary>
        /// Field names must match the JSON keys "user" and "game" for parsing to fill them.
        /// </summary>
        public PacketUserInfo user;
        public List<PacketGameInfo> game;
    }
}
