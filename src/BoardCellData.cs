/*
 * Turns one cell's text from level data into up to four stacked pieces: a tile, a layer on the
 * tile, a block and a layer on the block, each kept as a type enum plus a
 * GameBoardObjectParameter. ParseData treats the string "O" as a hole and otherwise splits the
 * text on ':' into tokens for ParseToken. ParseToken reads a category letter and a type letter,
 * sends the type letter to the matching static converter, and wraps any '.'-separated extra parts
 * as parameters.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardCellData
{
    public bool isNotUsing = false;//이부분에 해당하는 맵의 구멍이 존재

    /// <summary>
    /// Each layer pairs a type that stays NONE until a token for it is parsed with the parameter
    /// object built from that token; a cell with no token for a layer leaves its parameter null.
    /// </summary>
    public E_Tiletype tiletype = E_Tiletype.NONE;
    public GameBoardObjectParameter tileparam;
    public E_TileLayeredType tilelayeredtype = E_TileLayeredType.NONE;
    public GameBoardObjectParameter tilelayeredparam;
    public E_Blocktype blocktype = E_Blocktype.NONE;
    public GameBoardObjectParameter blockparam;
    public E_BlockLayeredType blocklayeredtype = E_BlockLayeredType.NONE;
    public GameBoardObjectParameter blocklayeredparam;

    /// <summary>
    /// Tokens are applied in order and each one assigns its layer's fields outright, so a later
    /// token of the same category replaces an earlier one.
    /// </summary>
    public void ParseData(string data_)
    {
        if (data_ == "O") { isNotUsing = true; return; }//구멍 O는 아무것도 없는 상태를 의미함

        // Example: "TA:BC.2" gives tokens "TA" and "BC.2"; the first sets tiletype NORMAL with no
        // parameter parts, the second sets blocktype HORIZONTAL with parameter parts ["2"].
        string[] _datas = data_.Split(':');

        for (int i = 0, n = _datas.Length; i < n; i++)//각 : 구간마다 토큰을 해석하게 함
        {
            ParseToken(_datas[i]);
        }
    }

    void ParseToken(string data_)
    {
        List<string> _datas = new List<string>(data_.Split('.'));//오브젝트 타입과 파라미터 구분(형식은 타입.파라미터)

        if (_datas.Count == 0)
        {
            return;
        }

        // The first dot-separated part carries two characters: the category letter, then the type
        // letter for that category's converter.
        char _type = _datas[0].ToCharArray()[0];
        char _param = _datas[0].ToCharArray()[1];

        // Every part after the first becomes a parameter; a token without a dot leaves the list
        // null, and null is what GameBoardObjectParameter receives.
        List<string> _param_datas = null;
        if (_datas.Count > 1)
        {
            _param_datas = _datas.GetRange(1, _datas.Count - 1);
        }
        // An unknown category letter changes nothing, while an unknown type letter in a known
        // category still overwrites that layer with NONE and the new parameter.
        switch (_type)
        {
            case 'T':
                tiletype = ConvertServerTokenToClientEnumForTile(_param);
                tileparam = new GameBoardObjectParameter(_param_datas);
                break;
            case 'Y':
                tilelayeredtype = ConvertServerTokenToClientEnumForTileLayered(_param);
                tilelayeredparam = new GameBoardObjectParameter(_param_datas);
                break;
            case 'B':
                blocktype = ConvertServerTokenToClientEnumForBlock(_param);
                blockparam = new GameBoardObjectParameter(_param_datas);
                break;
            case 'L':
                blocklayeredtype = ConvertServerTokenToClientEnumForBlockLayered(_param);
                blocklayeredparam = new GameBoardObjectParameter(_param_datas);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each converter maps one type letter to its enum value and returns NONE for any letter it
    /// does not list.
    /// </summary>
    public static E_Tiletype ConvertServerTokenToClientEnumForTile(char token)
    {
        switch (token)
        {
            case 'A':
                return E_Tiletype.NORMAL;
            case 'B':
                return E_Tiletype.PIPE;
            default:
                return E_Tiletype.NONE;
        }
    }

    public static E_TileLayeredType ConvertServerTokenToClientEnumForTileLayered(char token)
    {
        switch (token)
        {
            case 'A':
                return E_TileLayeredType.GRASS;
            case 'B':
                return E_TileLayeredType.CARPET;
            default:
                return E_TileLayeredType.NONE;
        }
    }

    public static E_Blocktype ConvertServerTokenToClientEnumForBlock(char token)
    {
        switch (token)
        {
            case 'A':
                return E_Blocktype.NORMAL;
            case 'B':
                return E_Blocktype.BOOMERANG;
            case 'C':
                return E_Blocktype.HORIZONTAL;
            case 'D':
                return E_Blocktype.VERTICAL;
            case 'E':
                return E_Blocktype.BOMB;
            case 'F':
                return E_Blocktype.BRINGDOWN;
            case 'G':
                return E_Blocktype.BOX;
            case 'H':
                return E_Blocktype.RAINBOW;
            case 'I':
                return E_Blocktype.WOODBLOCK;
            case 'J':
                return E_Blocktype.SHIELD;
            case 'K':
                return E_Blocktype.BUBBLE;
            case 'L':
                return E_Blocktype.JACKINTHEBOX;
            case 'M':
                return E_Blocktype.BIGPLATE;
            case 'N':
                return E_Blocktype.GAMCHO;
            default:
                return E_Blocktype.NONE;
        }
    }

    public static E_BlockLayeredType ConvertServerTokenToClientEnumForBlockLayered(char token)
    {
        switch (token)
        {
            case 'A':
                return E_BlockLayeredType.SPRINGJAIL;
            case 'B':
                return E_BlockLayeredType.SLIME;
            case 'C':
                return E_BlockLayeredType.ICE;
            default:
                break;
        }

        return E_BlockLayeredType.NONE;
    }

    /// <summary>
    /// ParseToken has no case for this converter; it maps a mission letter in the same way.
    /// </summary>
    public static E_MissionType ConvertServerTokenToClientEnumForETC(char token)
    {
        switch (token)
        {
            case 'A':
                return E_MissionType.GOLDBAR;
            default:
                break;
        }

        return E_MissionType.NONE;
    }
}
