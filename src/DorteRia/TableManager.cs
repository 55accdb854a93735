/*
 * Loads five JSON data tables from an asset bundle, indexes each one by id, and serves rows either
 * by id or as full arrays. LoadAllData runs each phase across all tables before starting the next:
 * parse, build the id dictionaries, resolve cross-table references, then Init. It then fires the
 * completion callback once. The tables are null until LoadAllData assigns them.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DorteRia
{
	public class TableManager : SingletonForGameObject<TableManager>
	{
		/// <summary>
		/// Sentinel id: looking it up returns null without logging an error, unlike any other
		/// missing id.
		/// </summary>
		public const int EMPTY = -999;
		public delegate void DelegateLoadComplete();


		public DelegateLoadComplete delegateLoadComplete;

		private Table_config config;

		private Table_furniture furniture;

		private Table_script script;

		private Table_shop shop;

		private Table_stringtable stringtable;
		

		public TableManager ()
		{
		}


		public Table_config Getconfig()
		{
			return config;
		}

		public Table_furniture Getfurniture()
		{
			return furniture;
		}

		public Table_script Getscript()
		{
			return script;
		}

		public Table_shop Getshop()
		{
			return shop;
		}

		public Table_stringtable Getstringtable()
		{
			return stringtable;
		}
		
		private bool _bLoadComplete;
		public bool isLoadComplete
		{
			get { return _bLoadComplete; }
		}
		
		protected override void DorteRiaAwake()
		{
		}

		public void LoadAllData(DelegateLoadComplete del)
		{
			// A call after a successful load returns at once, and the new callback is never
			// invoked.
			if (_bLoadComplete)
				return;

			delegateLoadComplete = del;

			config = LoadData<Table_config> ();
			furniture = LoadData<Table_furniture> ();
			script = LoadData<Table_script> ();
			shop = LoadData<Table_shop> ();
			stringtable = LoadData<Table_stringtable> ();

			config.Reflection ();
			furniture.Reflection ();
			script.Reflection ();
			shop.Reflection ();
			stringtable.Reflection ();

			// Every table's Reflection runs before any SetReference, because shop rows resolve
			// their string ids through GetstringtableRow, which reads the string table's
			// dictionary.
			config.SetReference ();
			furniture.SetReference ();
			script.SetReference ();
			shop.SetReference ();
			stringtable.SetReference ();

			config.Init ();
			furniture.Init ();
			script.Init ();
			shop.Init ();
			stringtable.Init ();


			OnComplete();
		}

		private T LoadData<T>()
		{
			// The asset name is the type name without its prefix; for example, Table_shop loads
			// the asset named shop.
			string tableName = typeof(T).Name;
			tableName = tableName.Replace ("Table_", string.Empty);
			TextAsset txtJson = SingletonForGameObject<AssetBundleManager>.Instance.assetBundleLoaderJsonData.GetAssetFromAssetBundle<TextAsset> (tableName, true, false);

			// Stays null if the asset is missing or its JSON fails to parse; both cases only log
			// an error.
			T table = default(T);

			if (null != txtJson) {
				try {
					table = JsonUtility.FromJson<T> ( txtJson.text );
				}
				catch
				{
					Debug.LogError(tableName+".json  Parse error[http://www.jsoneditoronline.org/]" );
				}
				// The text asset is released once parsed, since the table object now holds the
				// data.
				Resources.UnloadAsset (txtJson);
			} else {
				Debug.LogError ("txtJson is null");
			}
			return table;
		}

		private void OnComplete()
		{
			// The load flag is set only when a callback was given, so calling LoadAllData with
			// null leaves isLoadComplete false, and a later call loads everything again.
			if (null != delegateLoadComplete) 
			{
				_bLoadComplete = true;
				delegateLoadComplete ();
				delegateLoadComplete = null;
			}
		}

		public Table_configRow GetconfigRow(int id)
		{
			Table_configRow row;
			config.dicconfigRow.TryGetValue (id, out row);
			// Logs an error with a stack trace when id is 0, even if a row exists, or when the row
			// is missing and id is not EMPTY. For example, a missing id 5 logs and returns null,
			// while EMPTY returns null silently.
			if( id == 0 || ( row == null && id != EMPTY ) ) 
			{
				StackTrace st = new StackTrace(true);
				Debug.LogError ( "Table_config is null [ id = " + id + ", \nStackTraceInfo\n" + st );
			}
			return row;
		}

		public Table_configRow[] GetAllconfigRow()
		{
			// ToArray returns a new array, so callers can't change the table's list through it.
			return config.listconfigRow.ToArray ();
		}
		public Table_furnitureRow GetfurnitureRow(int id)
		{
			Table_furnitureRow row;
			furniture.dicfurnitureRow.TryGetValue (id, out row);
			if( id == 0 || ( row == null && id != EMPTY ) ) 
			{
				StackTrace st = new StackTrace(true);
				Debug.LogError ( "Table_furniture is null [ id = " + id + ", \nStackTraceInfo\n" + st );
			}
			return row;
		}

		public Table_furnitureRow[] GetAllfurnitureRow()
		{
			return furniture.listfurnitureRow.ToArray ();
		}
		public Table_scriptRow GetscriptRow(int id)
		{
			Table_scriptRow row;
			script.dicscriptRow.TryGetValue (id, out row);
			if( id == 0 || ( row == null && id != EMPTY ) ) 
			{
				StackTrace st = new StackTrace(true);
				Debug.LogError ( "Table_script is null [ id = " + id + ", \nStackTraceInfo\n" + st );
			}
			return row;
		}

		public Table_scriptRow[] GetAllscriptRow()
		{
			return script.listscriptRow.ToArray ();
		}
		public Table_shopRow GetshopRow(int id)
		{
			Table_shopRow row;
			shop.dicshopRow.TryGetValue (id, out row);
			if( id == 0 || ( row == null && id != EMPTY ) ) 
			{
				StackTrace st = new StackTrace(true);
				Debug.LogError ( "Table_shop is null [ id = " + id + ", \nStackTraceInfo\n" + st );
			}
			return row;
		}

		public Table_shopRow[] GetAllshopRow()
		{
			return shop.listshopRow.ToArray ();
		}
		public Table_stringtableRow GetstringtableRow(int id)
		{
			Table_stringtableRow row;
			stringtable.dicstringtableRow.TryGetValue (id, out row);
			if( id == 0 || ( row == null && id != EMPTY ) ) 
			{
				StackTrace st = new StackTrace(true);
				Debug.LogError ( "Table_stringtable is null [ id = " + id + ", \nStackTraceInfo\n" + st );
			}
			return row;
		}

		public Table_stringtableRow[] GetAllstringtableRow()
		{
			return stringtable.liststringtableRow.ToArray ();
		}
	}
}
