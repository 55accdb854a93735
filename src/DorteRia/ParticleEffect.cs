/*
 * Wraps one particle system that stays inactive and stopped between uses. StartScene and EndScene
 * switch it off, and Show optionally moves it to a world position, then activates and plays it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorteRia
{
    [System.Serializable]
    public class ParticleEffect
    {
        public ParticleSystem particle;

        public void StartScene()
        {
            particle.transform.gameObject.SetActive(false);
            particle.Stop();
        }

        public void Show(Vector3? position = null)
        {
            if (position != null)
            {
                particle.transform.position = position.Value;
            }

            particle.transform.gameObject.SetActive(true);
            particle.Play();
        }

        public void EndScene()
        {
            particle.Stop(true);
            particle.transform.gameObject.SetActive(false);
        }
    }
}
