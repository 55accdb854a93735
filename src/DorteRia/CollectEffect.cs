/*
 * Spawns a burst of coin copies at a start UI point and tweens each one to an end point. Every
 * copy is kept in a list until the scene ends. Collect creates and animates the coins, and
 * EndScene destroys every copy Collect made.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

namespace DorteRia
{
    [System.Serializable]
    public class CollectEffect
    {
        [Header("부모 오브젝트")]
        public GameObject container;

        [Header("코인 아이템")]
        public GameObject item;

        [Header("시작 오브젝트")]
        public RectTransform startTarget;

        [Header("종료 오브젝트")]
        public RectTransform endTarget;

        [Header("보상 타임")]
        public float time = 0.5f;

        /// <summary>
        /// Every instance Collect creates is added here and removed only by EndScene. Coins that
        /// finish their tween are only deactivated, so the list grows with each call.
        /// </summary>
        private List<GameObject> pool = new List<GameObject>();

        public void StartScene() { }

        public void Collect(int count)
        {
            for(int i =0; i < count; i++)
            {
                GameObject obj = Object.Instantiate(item);
                pool.Add(obj);

                obj.transform.parent = container.transform;
                obj.SetActive(true);
                obj.transform.position = startTarget.position;

                // X and Y are tweened separately with different eases, so the path curves instead
                // of running straight. Each coin waits i * 0.2 s, so with count 3 the coins leave
                // at 0, 0.2 and 0.4 s.
                obj.transform.DOMoveX(endTarget.position.x, time).SetEase(Ease.OutBack).SetDelay(i * 0.2f).SetAutoKill();
                // Only the Y tween hides the coin when it completes. It uses the same duration and
                // delay as the X tween, so both finish together.
                obj.transform.DOMoveY(endTarget.position.y, time).SetEase(Ease.Flash).SetDelay(i * 0.2f).OnStart(() => 
                {
                })
                .OnComplete(() => obj.SetActive(false));
            }

            // The sound plays once per call, whatever the count, even when count is zero.
            SingletonForGameObject<SoundManager>.Instance.sfx.Play(E_SFX.st_lobby_sfx_coin_add);
        }

        public void EndScene() 
        {
            for (int i = 0; i < pool.Count; i++)
            {
                Object.Destroy(pool[i]);
            }
            pool.Clear();
        }
    }
}
