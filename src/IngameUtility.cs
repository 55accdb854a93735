/*
 * Two static helpers: one reads the sprite from a board prefab, and one flips a row index so that
 * rows count from the other edge.
 */
using UnityEngine;
using DorteRia;

public class IngameUtility
{
    public static Sprite GetSpriteFromBoardObjectPrefab(string prefabname_)
    {
        GameObject go = (GameObject)SingletonForGameObject<ResourceManager>.Instance.GetByStr(prefabname_);
        // The prefab must carry a SpriteRenderer, or GetComponent returns null here.
        return go.GetComponent<SpriteRenderer>().sprite;
    }
    
    public static Vector2Int ReverseYBoardCoordinate(int col_, int row_)
    {
        int colx = col_;
        // Example: if MAX_BOARD_ROW were 9, row 0 would become 8 and row 8 would become 0.
        int rowy = GameEngineConfig.MAX_BOARD_ROW - row_ - 1;

        return new Vector2Int(colx, rowy);
    }
}
