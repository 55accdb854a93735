using UnityEngine.UI;

namespace DorteRia
{
	// A UI text whose strings the code sets (already localized) through text.
	public class LocalizationText : Text
	{
	}
}
