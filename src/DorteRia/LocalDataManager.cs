using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace DorteRia
{
	// saves one value per type in a file under persistentDataPath/<uid>/
	public class LocalDataManager : Singleton<LocalDataManager>
	{
		private string _strDirectory;
		private bool _bReady = false;

		public bool isReady
		{
			get { return _bReady; }
		}

		public void SetUID(string strUID_)
		{
			_strDirectory = Path.Combine(Application.persistentDataPath, strUID_, "LocalData");
			Directory.CreateDirectory(_strDirectory);
			_bReady = true;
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
			string strName = typeof(T).Name;
			foreach (Type argType in typeof(T).GetGenericArguments())
			{
				strName += "." + argType.Name;
			}
			return Path.Combine(_strDirectory, strName + ".xml");
		}
	}
}
