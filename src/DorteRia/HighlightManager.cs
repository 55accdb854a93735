namespace DorteRia
{
	public class HighlightManager : SingletonForGameObject<HighlightManager>
	{
		/// <summary>
		/// This does nothing, so it can be called at any time and any number of times.
		/// </summary>
		public void UnregistAll()
		{
			// no code of the game registers a highlight, so there is nothing to release
		}
	}
}
