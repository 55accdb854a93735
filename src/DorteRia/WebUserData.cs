/*
 * Adds the auto-properties uid, gid, maxGid, carid, carstep, charid, coin and name to UserData.
 * Reset has an empty body, so it changes none of them.
 */
using UnityEngine;

namespace DorteRia {
    
    [System.Serializable]
    public class WebUserData : UserData {
        public string uid { get; set; }
        public int gid { get; set; }
        public int maxGid { get; set; }
        public int carid { get; set; }
        public int carstep { get; set; }
        public int charid { get; set; }
        public int coin { get; set; }
        public string name { get; set; }

        public void Reset () {

        }
    }
}
