using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text Juicer effect: modifies the vertices of each character of the juiced text.
/// </summary>
public abstract class VertexModifier : MonoBehaviour
{
    public abstract void Apply(CharacterData characterData, ref UIVertex uiVertex);
}
