/*
 * Script kinds: none, episode start, episode end, furniture purchase.
 */
namespace DorteRia {
	public enum E_ScriptType {
		NONE,
		EPI_START,
		EPI_END,
		BUY_FURNITURE
	}
}
