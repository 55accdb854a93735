/*
 * Holds one collection goal parsed from a server string, tracks how much of it remains, and
 * matches board objects against it. ParseData splits the string into a category letter, a type
 * token, optional parameters and a count, and converts the token to a client enum through
 * BoardCellData. CheckTarget, CheckTargetComplete, IsNormalBlock and GetTargetIcon all read the
 * fields ParseData sets, so it must run first. The icon name is built from the category, type and
 * color, and the resulting sprite is cached on the object.
 */
using System.Collections.Generic;
using DorteRia;
using UnityEngine;

public class CollectData {
	// Event ----------------------------------------------------
	public event System.Action VALUE_CHANGED;

	// Value ----------------------------------------------------
	public int currentcount {
		get { return _intCurrentCount; }
		// Every assignment raises VALUE_CHANGED, even when the value is unchanged, including the
		// one made inside ParseData.
		set {
			_intCurrentCount = value;

			// Value Changed.
			if (VALUE_CHANGED != null) {
				VALUE_CHANGED();
			}
		}
	}


	public GameObject targetUI;
	private char	_charCategory;
	// 256类切256颜色不够，还要再切一次作为大类别。 client only.
	private int		_intTypeEnum;
	public Sprite	spriteIcon = null;

	// 从服务器发来的，同一数值类目标为一条，总计目标数。
	public string	targettype;
	public int 		targetcolor;	// 服务器传过来，但是颜色没意义的type，确保传个-1过来。
	public int 		targetcount;	// 单一一条条目标（type.color）的总计目标数
	private int		_intCurrentCount;

	// client only. 兼容旧系统，目标计数如果大于0，currentcount减一。服务器表现实际消除数。
	public int 		currentRealCount;

	// ----------------------- 解析数据
	public void ParseData(string data_){
		// Expected shape is "type.params:count", e.g. "Bx.p:12" gives count 12, type segment "Bx"
		// and parameter list ["p"]. A string with no ':' makes index 1 throw.
		string[] arrStrLine = data_.Split(':');
		targetcount = int.Parse(arrStrLine[1]);
		// Both counters start at the full target count; the assignment to currentcount goes
		// through the property and fires the event.
		currentRealCount = targetcount;
		currentcount = targetcount;

		List<string> lststrType = new List<string>(arrStrLine[0].Split('.'));

		// The first segment needs at least two characters: the first is the category letter, the
		// second is the server type token.
		_charCategory = lststrType[0].ToCharArray()[0];
		char charType = lststrType[0].ToCharArray()[1];

		// A category other than these five leaves _intTypeEnum at its previous value, which is 0
		// on a fresh object.
		switch (_charCategory){
			case 'T':		_intTypeEnum = (int)BoardCellData.ConvertServerTokenToClientEnumForTile(charType);			break;
			case 'Y':	_intTypeEnum = (int)BoardCellData.ConvertServerTokenToClientEnumForTileLayered(charType);		break;
			case 'B': 	
				_intTypeEnum = (int)BoardCellData.ConvertServerTokenToClientEnumForBlock(charType);		
				// Block tokens 'F' and 'L' also copy the target count into GameState and mark the
				// level type there.
				if(charType == 'F'){
					SingletonForGameObject<GameState>.Instance.bringdownRemain = targetcount;
					SingletonForGameObject<GameState>.Instance.isBringDownLevel = true;
				}
				if(charType == 'L'){
					SingletonForGameObject<GameState>.Instance.jackintheboxRemain = targetcount;
					SingletonForGameObject<GameState>.Instance.isJackInTheBoxLevel = true;
				}
				break;
				
			case 'L':	_intTypeEnum = (int)BoardCellData.ConvertServerTokenToClientEnumForBlockLayered(charType);	break;
			case 'M':		_intTypeEnum = (int)BoardCellData.ConvertServerTokenToClientEnumForETC(charType);			break;
		}

		// Segments after the first are handed to GameBoardObjectParameter, and its C value becomes
		// targetcolor; with no extra segments the list is empty.
		List<string>	lststrParameter = new List<string>();
		if (lststrType.Count > 1){
			lststrParameter = lststrType.GetRange(1, lststrType.Count - 1);
		}
		GameBoardObjectParameter	prmCheckColor = new GameBoardObjectParameter(lststrParameter);
		targetcolor = prmCheckColor.C;
	}

	public bool IsNormalBlock(){
		return (_charCategory == 'B' && _intTypeEnum == (int)E_Blocktype.NORMAL);
	}



	// 符合所有type, color
	public bool CheckTarget(char category_, int intTypeEnum_, int color_ = -1){
		// Category, type and color must all match; the color test goes through CheckColor, so a
		// colorless target accepts any color_.
		if (_charCategory == category_ && _intTypeEnum == intTypeEnum_ && CheckColor(color_)){
			return true;
		}
		return false;
	}

	// 符合所有 type ,color, 计数小于1
	public bool CheckTargetComplete(char category_, int intTypeEnum_, int color_ = -1){
		// Same match as CheckTarget, plus the remaining count must have reached zero or gone below
		// it.
		if (_charCategory == category_ && _intTypeEnum == intTypeEnum_ && CheckColor(color_) && _intCurrentCount <= 0){
			return true;
		}
		return false;
	}

	// 仅根据color判断
	public bool CheckColor(int color_){
		// -1 works as a wildcard: a target with no meaningful color matches every color, including
		// the default -1 argument.
		if (targetcolor == -1){
			return true;
		}else{
			return targetcolor == color_;
		}
	}




	// 取得目标物的图案， 第一次运行时，从IconBinder。 运行时缓存在对象自身。
	public Sprite GetTargetIcon(){
		// After a successful lookup the sprite is reused; if the lookup returned null, the next
		// call searches again.
		if (spriteIcon != null){
			return spriteIcon;
		}

		string		strIconFindString = GetIconPrefabString();
		// The full name is "ICON_" plus the base name plus an optional color suffix.
		string 		strIconFindName = "ICON_" + strIconFindString;

		Sprite	resultSprite = SingletonForGameObject<IconBinder>.Instance.GetIconSprite(strIconFindName);
		spriteIcon = resultSprite;
		return resultSprite;
	}

	// 计算icon所在prefab
	public string GetIconPrefabString(){
		string		strIconFindString = string.Empty;
	
		switch (_charCategory){
			case 'T':
				switch ((E_Tiletype)_intTypeEnum){
					case E_Tiletype.NORMAL:			strIconFindString = Properties.NORMAL_TILE.iconnamebase;	break;
					case E_Tiletype.PIPE:			strIconFindString = Properties.PIPE_TILE.iconnamebase;		break;
				}
				break;

			case 'Y':
				switch ((E_TileLayeredType)_intTypeEnum){
					case E_TileLayeredType.GRASS:			strIconFindString = Properties.SAND_TILELAYERED.iconnamebase;	break;
					case E_TileLayeredType.CARPET:			strIconFindString = Properties.CARPET_TILELAYERED.iconnamebase;	break;
				}
				break;

			case 'B':
			switch ((E_Blocktype)_intTypeEnum){
				case E_Blocktype.NORMAL:		strIconFindString = Properties.NORMAL_BLOCK.iconnamebase;	break;
				case E_Blocktype.BOOMERANG:		strIconFindString = Properties.BOOMERANG_BLOCK.iconnamebase;	break;
				case E_Blocktype.HORIZONTAL:	strIconFindString = Properties.HORIZONTAL_BLOCK.iconnamebase;	break;
				case E_Blocktype.VERTICAL:		strIconFindString = Properties.VERTICAL_BLOCK.iconnamebase;		break;
				case E_Blocktype.BOMB:			strIconFindString = Properties.BOMB_BLOCK.iconnamebase;		break;
				case E_Blocktype.BOX:			strIconFindString = Properties.BOX_BLOCK.iconnamebase;		break;
				case E_Blocktype.RAINBOW:		strIconFindString = Properties.RAINBOW_BLOCK.iconnamebase;	break;
				case E_Blocktype.WOODBLOCK:		strIconFindString = Properties.WOODBLOCK_BLOCK.iconnamebase;	break;
				case E_Blocktype.SHIELD:		strIconFindString = Properties.SHIELD_BLOCK.iconnamebase;	break;
				// BRINGDOWN also resets targetcolor to -1 here, so its icon gets no color suffix
				// and CheckColor accepts any color afterwards.
				case E_Blocktype.BRINGDOWN:		strIconFindString = Properties.BRINGDOWN_BLOCK.iconnamebase;	targetcolor = -1;	break;
				case E_Blocktype.BUBBLE:		strIconFindString = Properties.BUBBLE_BLOCK.iconnamebase;	break;
				case E_Blocktype.JACKINTHEBOX:	strIconFindString = Properties.JACKINTHEBOX_BLOCK.iconnamebase;		break;
				case E_Blocktype.BIGPLATE:		strIconFindString = Properties.BIGPLATE_BLOCK.iconnamebase; break;
				case E_Blocktype.GAMCHO:		strIconFindString = Properties.GAMCHO_BLOCK.iconnamebase; break;
			}
			break;

			case 'L':
				switch ((E_BlockLayeredType)_intTypeEnum){
					case E_BlockLayeredType.SPRINGJAIL:			strIconFindString = Properties.ROPE_BLOCKLAYERED.iconnamebase;	break;
					case E_BlockLayeredType.SLIME:				strIconFindString = Properties.SLIME_BLOCKLAYERED.iconnamebase;		break;
					case E_BlockLayeredType.ICE:				strIconFindString = Properties.ICE_BLOCKLAYERED.iconnamebase;		break;
				}
				break;

			case 'M':
				switch ((E_MissionType)_intTypeEnum){
					case E_MissionType.GOLDBAR:					strIconFindString = Properties.HIDDEN_OBJECT.iconnamebase;			break;
				}
			break;
		}

		// Colored targets add the color, e.g. base "X" with color 2 gives "X_2". A type with no
		// case above keeps an empty base, leaving only the suffix.
		if (targetcolor != -1){
			strIconFindString = strIconFindString + "_" + targetcolor;
		}

		return strIconFindString;
	}
}
