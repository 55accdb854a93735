/*
 * Keeps one queue per effect type and hands out instances from it. Awake pre-creates two throw
 * effects and three appear effects, and hides each one at once, because hiding is what puts an
 * instance into its queue. A request takes an instance from the queue or, when the queue is empty,
 * builds a new one, which joins the queue only when it later hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DorteRia
{
	public class CommonEffectManager : SingletonForGameObject<CommonEffectManager>
	{	
		public CommonCollectThrowEffect prefabCollectThrow;
		public CommonAppearEffect prefabAppear;

		private Queue<CommonCollectThrowEffect> _queueCollectThrowPool = null;
		private Queue<CommonAppearEffect> _queueObjectAppearPool = null;

		public CommonEffectManager()
		{
		}

		protected override void DorteRiaAwake()
		{
			base.DorteRiaAwake ();

			_queueCollectThrowPool = new Queue<CommonCollectThrowEffect> ();
			CreatePoolForCount<CommonCollectThrowEffect> (_queueCollectThrowPool, prefabCollectThrow, 2);

			_queueObjectAppearPool = new Queue<CommonAppearEffect> ();
			CreatePoolForCount<CommonAppearEffect> (_queueObjectAppearPool, prefabAppear, 3);
		}

		private void CreatePoolForCount<T>(Queue<T> queue_, T prefab_, int nCount_) where T : CommonEffectBase<T> 
		{
			for (int i = 0; i < nCount_; i++) 
			{
				T scripItem = CreateGameEffect<T> (queue_, prefab_);
				scripItem.Hide ();
			}
		}

		private T CreateGameEffect<T>(Queue<T> queue_, T prefab_) where T : CommonEffectBase<T>
		{
			T scriptItem = GameObject.Instantiate (prefab_) as T;
			// Binds the instance to this queue so that its Hide enqueues it; an instance created
			// without this call would never return to the pool.
			scriptItem.AddReleaseCallback ( OnCompleteUse<T>, queue_);
			scriptItem.transform.parent = transform;

			return scriptItem;
		}

		private void OnCompleteUse<T>( Queue<T> queue_, T gameEffect_ ) where T : CommonEffectBase<T>
		{
			queue_.Enqueue (gameEffect_);
		}

		private T GetGameEffectAtPool<T>(Queue<T> queue_, T prefab_) where T : CommonEffectBase<T> 
		{
			// Example: with all three appear effects still playing, a fourth request finds the
			// queue empty and builds a fourth instance, so that pool grows to four.
			if (queue_.Count > 0) 
			{
				T item = queue_.Dequeue ();
				return item;
			}

			return CreateGameEffect<T> (queue_, prefab_);
		}

		public void AddCollectThrow( Vector3 startPos_, Vector3 targetPos_ )
		{
			CommonCollectThrowEffect item = GetGameEffectAtPool<CommonCollectThrowEffect> ( _queueCollectThrowPool, prefabCollectThrow );
			item.ShowCollect ( startPos_, targetPos_ );
		}

		public void AddObjectAppear( Vector3 position_ )
		{
			CommonAppearEffect item = GetGameEffectAtPool<CommonAppearEffect> ( _queueObjectAppearPool, prefabAppear );
			item.ShowAppear( position_ );
		}
	}
}
