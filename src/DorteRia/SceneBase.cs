/*
 * Base for scene root singletons that start hidden: DorteRiaAwake deactivates the GameObject right
 * after the singleton registers it, and Show and Hide toggle it only when its active state
 * actually changes.
 */
using UnityEngine;

namespace DorteRia
{
    public class SceneBase<T> : SingletonForGameObject<T> where T : SingletonForGameObject<T>
    { 
		protected override void DorteRiaAwake()
        {
            base.DorteRiaAwake();
            Hide();
        }

        virtual public void Show()
        {
            if(gameObject.activeSelf == false)
            {
                gameObject.SetActive(true);
            }
        }

        virtual public void Hide()
        {
            if(gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
