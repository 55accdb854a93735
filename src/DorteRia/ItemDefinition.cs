/*
 * Holds item group and item index constants and two lookups between them. The item indexes follow
 * a pattern where the tens digit matches the group id; for example, 21 to 23 all belong to group
 * 2.
 */
using UnityEngine;

namespace DorteRia
{
	public class ItemDefinition
	{
		public const int ITEM_GROUP_INGAME_ITEM					=1;
		public const int ITEM_GROUP_BOOSTER_ITEM				=2;
		public const int ITEM_GROUP_TIMELIMIT_ITEM				=3;
		public const int ITEM_GROUP_MOVE						=4;
		public const int ITEM_GROUP_LIFE						=5;
		/// <summary>
		/// E_ITEM_GROUP.ITEM is another name for group 1, the in-game item group.
		/// </summary>
		public static class E_ITEM_GROUP { public const int ITEM = ITEM_GROUP_INGAME_ITEM; }
		
		public const int ITEM_IDX_SINGLE_HAMMER					=11;
		public const int ITEM_IDX_CROSS_HAMMER					=12;
		public const int ITEM_IDX_BOOSTER_PACK_FIRE_BOMB		=21;
		public const int ITEM_IDX_BOOSTER_PACK_TV		    	=22;
		public const int ITEM_IDX_BOOSTER_PACK_PLANE	  		=23;
		public const int ITEM_IDX_UNLIMITED_LIFE				=31;
		public const int ITEM_IDX_FIVE_MOVE						=41;
		public const int ITEM_IDX_LIFE							=51;

		public static int GetGroupIDByItemIDX( int itemIdx_ )
		{
			switch( itemIdx_ )
			{
			case ITEM_IDX_SINGLE_HAMMER:
			case ITEM_IDX_CROSS_HAMMER:
				return ITEM_GROUP_INGAME_ITEM;
				
			case ITEM_IDX_BOOSTER_PACK_FIRE_BOMB:
			case ITEM_IDX_BOOSTER_PACK_TV:
			case ITEM_IDX_BOOSTER_PACK_PLANE:
				return ITEM_GROUP_BOOSTER_ITEM;
				
			case ITEM_IDX_UNLIMITED_LIFE:
				return ITEM_GROUP_TIMELIMIT_ITEM;
				
			case ITEM_IDX_FIVE_MOVE:
				return ITEM_GROUP_MOVE;
				
			case ITEM_IDX_LIFE:
				return ITEM_GROUP_LIFE;
			}
			
			// Any index not listed above, including 0, maps to -1.
			return -1;
		}
		
		/// <summary>
		/// Maps a gid to the item index it unlocks: 10, 15 and 20 give the three booster packs, 13
		/// and 19 give the two hammers, and every other gid returns 0.
		/// </summary>
		public static int GetUnlockItemIDX( int gid_ )
		{
			switch( gid_ )
			{
			case 10:									return ITEM_IDX_BOOSTER_PACK_FIRE_BOMB;
			case 15:									return ITEM_IDX_BOOSTER_PACK_TV;
			case 20:									return ITEM_IDX_BOOSTER_PACK_PLANE;
				
			case 13:									return ITEM_IDX_SINGLE_HAMMER;
			case 19:									return ITEM_IDX_CROSS_HAMMER;
				
			default:									return 0;
			}
		}
	}
}
