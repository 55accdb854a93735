/*
 * Writes pending packets as JSON files in a per-uid LocalPacket folder and deletes them by the
 * path that Write returned; SetUID must run first to set the folder.
 */
using System;
using System.IO;
using UnityEngine;

namespace DorteRia
{
	// keeps each packet waiting to be sent as a file <packet>.<n>.json under persistentDataPath/<uid>/
	public class LocalPacketManager : Singleton<LocalPacketManager>
	{
		private string _strDirectory;
		private int _nSequence = 0;

		public void SetUID(string strUID_)
		{
			_strDirectory = Path.Combine(Application.persistentDataPath, strUID_, "LocalPacket");
			Directory.CreateDirectory(_strDirectory);
		}

		public string Write(object data_, string strName_)
		{
			// Ticks plus a rising counter keep two writes in the same tick apart, giving names of
			// the form <name>.<ticks>_<n>.json.
			string strPath = Path.Combine(_strDirectory, Utility.UseStringBuilder("{0}.{1}_{2}.json", strName_, DateTime.UtcNow.Ticks, ++_nSequence));
			File.WriteAllText(strPath, JsonUtility.ToJson(data_));
			return strPath;
		}

		public void Delete(string strPath_)
		{
			File.Delete(strPath_);
		}
	}
}
