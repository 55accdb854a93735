// Stand-in for Text Juicer's VertexModifier (outside code, not this game's): the base of the text effects, kept in src/
// because its Apply takes the game assembly's CharacterData.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text Juicer effect: modifies the vertices of each character of the juiced text.
/// </summary>
public abstract class VertexModifier : MonoBehaviour
{
    public abstract void Apply(CharacterData characterData, ref UIVertex uiVertex);
}
