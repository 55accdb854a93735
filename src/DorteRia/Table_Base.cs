/*
 * Base table type whose Init is an empty virtual hook for subclasses.
 */
using UnityEngine;

namespace DorteRia
{
	public class Table_Base
	{
		public virtual void Init()
		{

		}
 
	}
 
}
