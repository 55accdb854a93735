// Stand-in for TextMesh Pro's TMPro namespace: no TMPro type is used by the game; this holder lets `using TMPro;` compile.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
	}
}
