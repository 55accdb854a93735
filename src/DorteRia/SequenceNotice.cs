using System;

namespace DorteRia
{
	// The notices shown one after another when the lobby opens, then the callback.
	public class SequenceNotice : Singleton<SequenceNotice>
	{
		private Action _onComplete;

		public void SetOnComplete(Action onComplete_)
		{
			_onComplete = onComplete_;
		}

		public void ShowBySequence()
		{
			// the game queues no notice for the lobby opening: the sequence ends at once
			Action onComplete = _onComplete;
			_onComplete = null;

			if (onComplete != null)
			{
				onComplete();
			}
		}
	}
}
