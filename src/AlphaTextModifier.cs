/*
 * Blends each character's vertex color toward a palette color chosen by the character's order,
 * weighted by a curve sampled at the character's animation progress.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[AddComponentMenu("UI/Text Juicer/Effects/Color")]
public class AlphaTextModifier : VertexModifier
{
    [SerializeField]
    private Color[] colors;
    [SerializeField]
    private AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0));

    /// <summary>
    /// Animate Vertex. Apply modifications over a single vertex.
    /// </summary>
    /// <param name="characterData"></param>
    /// <param name="uiVertex"></param>
    public override void Apply(CharacterData characterData, ref UIVertex uiVertex)
    {
        Color targetColor = this.colors[characterData.Order % this.colors.Length];
        targetColor *= this.curve.Evaluate(characterData.Progress);

        Color currentColor = uiVertex.color;
        currentColor *= 1.0f - this.curve.Evaluate(characterData.Progress);

        // The result is a weighted sum: a curve value of 0.25 gives 75% of the existing color plus
        // 25% of the palette color. With 3 colors, order 4 picks colors[1].
        uiVertex.color = currentColor + targetColor;
    }
}
