/*
 * Base for pooled effects: the manager registers a pool queue and a release callback, and from
 * then on every Hide hands the instance back to that queue; T is the concrete effect type, so the
 * callback receives it already typed.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace DorteRia
{
	public abstract class CommonEffectBase<T> : TransformMonoBehaviour where T : CommonEffectBase<T>
	{
		public delegate void OnCompleteUse( Queue<T> queue_, T t_ );

		public Animator	animator;

		private OnCompleteUse _onCompleteUse;
		private Queue<T> _queuePool;

		protected GameObject _goContainer;

		public bool isDone = false;

		public void AddReleaseCallback( OnCompleteUse onCompleteUse_, Queue<T> queue_ )
		{
			_onCompleteUse = onCompleteUse_;
			_queuePool = queue_;
		}
		
		public override void Hide()
		{
			base.Hide ();

			if( _queuePool != null )
			{
				_onCompleteUse( _queuePool, this as T );
			}
		}	
	}
}
