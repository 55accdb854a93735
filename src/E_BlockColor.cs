/// <summary>
/// Block colour enum that declares only NONE, with value 0.
/// </summary>
public enum E_BlockColor
{
	NONE = 0,
}
