/*
 * Waits one frame after starting, then loads the Container scene in Single mode, which replaces
 * this Reconnect scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DorteRia
{
    public class Reconnect : MonoBehaviour {
        IEnumerator Start() {
            yield return null;
            SceneManager.LoadSceneAsync("Container", LoadSceneMode.Single);
        }
    }
} // namespace DorteRia
