/*
 * Finds a sprite by exact name in an array set in the inspector. The two wrappers build that name
 * as "ICON_" followed by a CollectData's icon prefab string.
 */
using UnityEngine;

public class IconBinder : DorteRia.SingletonForGameObject<IconBinder>
{
    public Sprite[] iconSprites = null;

    public Sprite GetIconSprite(string iconstr_)
    {
        if (this.iconSprites == null || this.iconSprites.Length == 0) return null;

        // Null entries are skipped. The first match wins, so a repeated name gives the entry with
        // the lowest index.
        for (int i = 0, imax = this.iconSprites.Length; i < imax; i++)
        {
            if (this.iconSprites[i] == null) continue;
            if (this.iconSprites[i].name == iconstr_)
            {
                return this.iconSprites[i];
            }
        }

        return null;
    }

    public Sprite GetIconSpriteFromRawData(string data_)
    {
        // Parses the raw string into a throwaway CollectData only to get its icon prefab string.
        CollectData tempData = new CollectData();
        tempData.ParseData(data_);
        return GetIconSprite("ICON_" + tempData.GetIconPrefabString());
    }

    public Sprite GetIconSpriteFromCollecData(CollectData data_)
    {
        return GetIconSprite("ICON_" + data_.GetIconPrefabString());
    }
}
