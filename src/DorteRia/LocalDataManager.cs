using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace DorteRia
{
	// saves one value per type in a file under persistentDataPath/LocalData/, ready from the start (the
	// TimerManager reads its saved timers at its Awake, before the login names the uid)
	public class LocalDataManager : Singleton<LocalDataManager>
	{
		private readonly string _strDirectory;

		public LocalDataManager()
		{
			_strDirectory = Path.Combine(Application.persistentDataPath, "LocalData");
			Directory.CreateDirectory(_strDirectory);
		}

		public bool isReady
		{
			get { return true; }
		}

		// the data of the one player of the device: the uid does not move it
		public void SetUID(string strUID_)
		{
		}

		public bool Open<T>(out T data_)
		{
			data_ = default(T);
			string strPath = GetPath<T>();
			if (File.Exists(strPath) == false)
			{
				return false;
			}

			using (FileStream fs = File.OpenRead(strPath))
			{
				data_ = (T)new XmlSerializer(typeof(T)).Deserialize(fs);
			}
			return true;
		}

		public void Write<T>(T data_)
		{
			using (FileStream fs = File.Create(GetPath<T>()))
			{
				new XmlSerializer(typeof(T)).Serialize(fs, data_);
			}
		}

		public void Delete<T>()
		{
			File.Delete(GetPath<T>());
		}

		private string GetPath<T>()
		{
			string strName = typeof(T).Name.Split('`')[0];
			foreach (Type argType in typeof(T).GetGenericArguments())
			{
				strName += "." + argType.Name;
			}
			return Path.Combine(_strDirectory, strName + ".xml");
		}
	}
}
