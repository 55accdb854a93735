/*
 * Groups the lobby coin effect and two particle effects so they start and stop together, always in
 * the same order.
 */
using UnityEngine;

namespace DorteRia
{
    [System.Serializable]
    public class LobbyEffect
    {
        public CollectEffect coin;
        public ParticleEffect create;
        public ParticleEffect createParticle;

        public void StartScene()
        {
            coin.StartScene();
            create.StartScene();
            createParticle.StartScene();
        }

        public void EndScene()
        {
            coin.EndScene();
            create.EndScene();
            createParticle.EndScene();
        }
    }
}
