/*
 * Builds block generators from level strings: each generator attaches to one board cell, creates
 * pooled effect and animation objects plus one icon per probability entry, and produces blocks on
 * request. GenerateBlock plays sound and animation, then either returns a forced bring-down block
 * or picks an entry with a percent roll, counting down that entry's remaining supply. SetData must
 * run before GenerateBlock, because SetSkins creates the skeleton and effect objects that
 * GenerateBlock uses. GeneratorSystem creates one Generator per data string and destroys them
 * together, which releases pooled items and unlinks each cell.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DorteRia;

public class Generator
{
    private BoardCell _bc;
    private List<GeneratorProb> _listProb;
    /// <summary>
    /// Set when any entry is a bring-down block; bringdownProb then holds the last such entry
    /// parsed.
    /// </summary>
    private bool _bBringdownGenerator;
    private GeneratorProb bringdownProb;

    private PoolItemContainer _picGenerator;
    private GameObject _goGenerator;
    private SkeletonAnimation _skelGenerator;

    private PoolItemContainer _picEffect;
    private GameObject _goEffect;
    
    /// <summary>
    /// Icon objects are children of the generator object, one per probability entry, and are
    /// destroyed explicitly in Destroy.
    /// </summary>
    private List<GameObject> _listIcons;
    
    public Generator()
    {
        _listProb = new List<GeneratorProb>();
    }

    /// <summary>
    /// Unlinks the cell's generator reference, returns both pooled objects to the pool, and
    /// destroys the icons.
    /// </summary>
    public void Destroy()
    {
        if ( _bc != null )
        {
            _bc.generator = null;
        }
        
        _listProb.Clear();
        _listProb = null;

        if ( _picGenerator != null )
        {
            SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_picGenerator);

            _picGenerator = null;
            _goGenerator = null;
            _skelGenerator = null;
        }

        if ( _picEffect != null )
        {
            SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_picEffect);
            _picEffect = null;
            _goEffect = null;
        }

        if ( _listIcons != null )
        {
            foreach ( var icon in _listIcons )
            {
                Object.Destroy(icon);
            }
            _listIcons.Clear();
            _listIcons = null;
        }
    }

    /// <summary>
    /// The data is a position "x.y" followed by ':'-separated entries. For example, "2.4:e1:e2"
    /// reads cell (2, 4) through ReverseYBoardCoordinate and then parses two entries.
    /// </summary>
    public void SetData( Board board_, string data_ )
    {
        var s = data_.Split(':');
        var position = s[0].Split('.');
        var transformedpos = IngameUtility.ReverseYBoardCoordinate(int.Parse(position[0]), int.Parse(position[1]));
        _bc = board_.getBoardCellByPos(transformedpos.x, transformedpos.y);

        for ( var i = 1; i < s.Length; ++i )
        {
            var prob = new GeneratorProb();
            prob.SetData( s[i] );
            _listProb.Add( prob );

            if ( false != prob.isbringdown )
            {
                _bBringdownGenerator = true;
                bringdownProb = prob;
            }
        }
        // The cell is linked only after every entry parses; a parse failure throws before the cell
        // is marked as a generator.
        _bc.generator = this;
        _bc.isGenerator = true;

        SetSkins();
    }

    private void SetSkins()
    {
        float r = 0;

        // Rotation follows the cell's drop direction; "S" and any unrecognised value leave 0
        // degrees.
        switch ( _bc.dropDirection )
        {
            case "S":
                r = 0.0f;
                break;
            case "N":
                r = 180.0f;
                break;
            case "W":
                r = -90.0f;
                break;
            case "E":
                r = 90.0f;
                break;
        }

        var rot = Quaternion.AngleAxis(r, Vector3.forward);

        _picEffect = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("GENERATORACTION");
        _goEffect = _picEffect.GetItem();
        Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_goEffect);
        _goEffect.transform.localRotation = rot;
        // The effect sits 60 units against the drop direction, upstream of the cell, at z -10.
        _goEffect.transform.localPosition = new Vector3(_bc.displayX - _bc.v2DropDirectionVector.x * 60,
                                                        _bc.displayY - _bc.v2DropDirectionVector.y * 60, -10.0f);

        _picGenerator = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("PRODUCE");
        _goGenerator = _picGenerator.GetItem();
        _skelGenerator = _goGenerator.GetComponent<SkeletonAnimation>();
        Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_goGenerator);
        _goGenerator.transform.localRotation = rot;
        _goGenerator.transform.localPosition = new Vector3(_bc.displayX, _bc.displayY);
        _skelGenerator.AnimationState.SetAnimation(0, "PRODUCEIDLE", true);

        _listIcons = new List<GameObject>();
        SpriteRenderer _sr;
        GameObject _go;

        float _sx = 0.0f;
        float _offset = 0.0f;
        
        // Icon layout: two entries sit at x -18 and 18, three at -25, 0 and 25. Any other count
        // keeps an offset of 0, so icons stack at x 0.
        switch(_listProb.Count)
        {
            case 2:
                _sx = -18.0f;
                _offset = 36.0f;
                break;
            case 3:
                _sx = -25.0f;
                _offset = 25.0f;
                break;
        }

        for ( int i = 0; i < _listProb.Count; i++)
        {
            _go = new GameObject();
            _sr = _go.AddComponent<SpriteRenderer>();
            _sr.sprite = _listProb[i].GetIconSprite();
            
            _go.transform.SetParent(_goGenerator.transform, false);
            _go.transform.localPosition = new Vector3(_sx, 75.0f, -5.0f);
            _go.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            
            _listIcons.Add(_go);
            _sx += _offset;
        }
    }
    
    public BlockBase GenerateBlock()
    {
        // Sound, animation and the effect toggle happen on every call, even when no block is
        // returned.
        Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.OBSTACLE_GENERATOR_PLAY, 0);
        
        _skelGenerator.AnimationState.SetAnimation(0, "PRODUCESTART", false);
        
        _goEffect.SetActive(false);
        _goEffect.SetActive(true);

        if ( _listProb.Count == 0 )
        {
            return null;
        }

        // A bring-down block is forced when the level uses bring-downs, none is on the board, some
        // remain, and none was collected this turn. This path skips the roll, FilterBlock and the
        // entry's remaining count.
        if ( false != _bBringdownGenerator
             && false != SingletonForGameObject<GameState>.Instance.isBringDownLevel
             && 0 == SingletonForGameObject<GameState>.Instance.bringdownCountOnBoard
             && 0 < SingletonForGameObject<GameState>.Instance.bringdownRemain
             && false == SingletonForGameObject<GameState>.Instance.bringdownCollectedAtThisTurn )
        {
            return Singleton<GameBoardManager>.Instance.AllocBlock(bringdownProb.blocktype, bringdownProb.param);
        }

        // The roll is 0 to 99 and is compared against running totals with <=. For example, entries
        // of 30 and 70 take rolls 0 to 30 for the first and 31 to 99 for the second. If the
        // entries sum below 100, a high roll matches none and null is returned.
        var hit = Random.Range(0, 100);
        var prob = 0;
        for ( int i = 0, size = _listProb.Count; i < size; ++i )
        {
            prob += _listProb[i].prob;
            if ( hit <= prob )
            { 
                // An exhausted entry yields no block for this roll; no other entry is tried.
                if ( _listProb[i].remaincount <= 0 )
                {
                    return null;
                }

                switch ( _listProb[i].category )
                {
                    case 'T':
                    {
                        break;
                    }
                    case 'Y':
                    {
                        break;
                    }
                    case 'B':
                    {
                        // FilterBlock can veto a bring-down block; the entry's count is spent only
                        // when a block is actually allocated.
                        if ( false == FilterBlock(_listProb[i].blocktype) )
                        {
                            return null;
                        }

                        var block = Singleton<GameBoardManager>.Instance.AllocBlock(_listProb[i].blocktype, _listProb[i].param);
                        _listProb[i].remaincount--;
                        return block;
                    }
                    // A layered entry wraps a normal block with the layer and is not passed
                    // through FilterBlock.
                    case 'L':
                    {
                        var block = Singleton<GameBoardManager>.Instance.AllocBlock(E_Blocktype.NORMAL, null);
                        var blocklayerbase = Singleton<GameBoardManager>.Instance.AllocBlockLayeredBase(_listProb[i].blocklayeredtype, _listProb[i].param);
                        block.AttachBlockLayered(blocklayerbase);
                        _listProb[i].remaincount--;
                        return block;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Only bring-down blocks are restricted: not after one was collected this turn, not at or
    /// above the board maximum, and not when a bring-down level's remaining count is negative.
    /// </summary>
    private bool FilterBlock( E_Blocktype blocktype_ )
    {
        if ( E_Blocktype.BRINGDOWN == blocktype_ )
        {
            if ( SingletonForGameObject<GameState>.Instance.bringdownCollectedAtThisTurn )
            {
                return false;
            }

            if ( SingletonForGameObject<GameState>.Instance.bringdownCountOnBoard
                 >= SingletonForGameObject<GameState>.Instance.bringdownMax )
            {
                return false;
            }

            if ( SingletonForGameObject<GameState>.Instance.isBringDownLevel
                 && SingletonForGameObject<GameState>.Instance.bringdownRemain < 0 )
            {
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// One weighted entry of a generator: what it produces, its percent weight, and how many more
    /// blocks it may produce.
    /// </summary>
    private class GeneratorProb
    {
        public char category;
        public E_Blocktype blocktype;
        public E_BlockLayeredType blocklayeredtype;
        public GameBoardObjectParameter param;
        public int maxcount;
        public int remaincount;
        public int prob;

        public bool isbringdown; // blocktype 이 bring down 인 경우에만 유효

        public GeneratorProb()
        {
            
        }

        /// <summary>
        /// Entry format is "token,max,prob". The first two characters of the token's first
        /// dot-separated part are the category and the kind; any further dot-separated parts become
        /// param. Without dots, param stays null and the icon name gets no suffix.
        /// </summary>
        public void SetData( string data_ )
        {
            var s = data_.Split(',');
            maxcount = int.Parse(s[1]);
            remaincount = maxcount;
            prob = int.Parse(s[2]);
            isbringdown = false;

            var f = s[0].Split('.');
            category = f[0].ToCharArray()[0];
            var kind = f[0].ToCharArray()[1];
            switch ( category )
            {
                case 'T': break;
                case 'Y': break;
                case 'B':
                    blocktype = BoardCellData.ConvertServerTokenToClientEnumForBlock(kind);
                    // Kind 'F' within category 'B' marks the bring-down entry that SetData in
                    // Generator remembers.
                    if ( 'F' == kind )
                    {
                        isbringdown = true;
                    }
                    break;
                case 'L':
                    blocklayeredtype = BoardCellData.ConvertServerTokenToClientEnumForBlockLayered(kind);
                    break;
            }

            if ( f.Length > 1 )
            {
                var list = new List<string>(f);
                param = new GameBoardObjectParameter(list.GetRange(1, list.Count - 1));
            }
        }

        public Sprite GetIconSprite()
        {
            var iconnamebase = GetIconPrefabString();
            var spritename = "ICON_" + iconnamebase;
            var sprite = SingletonForGameObject<IconBinder>.Instance.GetIconSprite(spritename);
            return sprite;
        }

        /// <summary>
        /// Base name comes from the block or layer type's properties; categories 'T', 'Y', 'M' and
        /// unlisted types give an empty base. A parameter C other than -1 is appended, so C = 2
        /// gives base + "_2".
        /// </summary>
        public string GetIconPrefabString()
        {
            var iconnamebase = string.Empty;
            int c = -1;

            if ( null != param )
            {
                c = param.C;
            }
            
            switch ( category )
            {
                case 'T': break;
                case 'Y': break;
                case 'B':
                    switch ( blocktype )
                    {
                        case E_Blocktype.NORMAL:
                            iconnamebase = Properties.NORMAL_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.BOOMERANG:
                            iconnamebase = Properties.BOOMERANG_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.HORIZONTAL:
                            iconnamebase = Properties.HORIZONTAL_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.VERTICAL:
                            iconnamebase = Properties.VERTICAL_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.BOMB:
                            iconnamebase = Properties.BOMB_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.BOX:
                            iconnamebase = Properties.BOX_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.RAINBOW:
                            iconnamebase = Properties.RAINBOW_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.WOODBLOCK:
                            iconnamebase = Properties.WOODBLOCK_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.SHIELD:
                            iconnamebase = Properties.SHIELD_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.BRINGDOWN:
                            iconnamebase = Properties.BRINGDOWN_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.BUBBLE:
                            iconnamebase = Properties.BUBBLE_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.JACKINTHEBOX:
                            iconnamebase = Properties.JACKINTHEBOX_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.BIGPLATE:
                            iconnamebase = Properties.BIGPLATE_BLOCK.iconnamebase;
                            break;
                        case E_Blocktype.GAMCHO:
                            iconnamebase = Properties.GAMCHO_BLOCK.iconnamebase;
                            break;
                    }
                    break;
                case 'L':
                    switch ( blocklayeredtype )
                    {
                        case E_BlockLayeredType.SPRINGJAIL:
                            iconnamebase = Properties.ROPE_BLOCKLAYERED.iconnamebase;
                            break;
                        case E_BlockLayeredType.SLIME:
                            iconnamebase = Properties.SLIME_BLOCKLAYERED.iconnamebase;
                            break;
                        case E_BlockLayeredType.ICE:
                            iconnamebase = Properties.ICE_BLOCKLAYERED.iconnamebase;
                            break;
                    }
                    break;
                case 'M':
                    break;
            }
            
            if ( c != -1 )
            {
                iconnamebase = iconnamebase + "_" + c;
            }

            return iconnamebase;
        }
    }
}

/// <summary>
/// Owns all generators of a board and releases them together.
/// </summary>
public class GeneratorSystem
{
    private List<Generator> _listGenerator;

    public GeneratorSystem()
    {
        _listGenerator = new List<Generator>();
    }

    public void Destroy()
    {
        foreach ( var gen in _listGenerator )
        {
            gen.Destroy();
        }
        _listGenerator.Clear();
        _listGenerator = null;
    }

    /// <summary>
    /// Appends one Generator per string; calling it again adds to the existing list rather than
    /// replacing it.
    /// </summary>
    public void SetData( Board board_, string[] generatordata_ )
    {
        for ( int i = 0, size = generatordata_.Length; i < size; ++i )
        {
            var gen = new Generator();
            gen.SetData(board_, generatordata_[i]);
            _listGenerator.Add(gen);
        }
    }
}
