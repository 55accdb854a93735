/*
 * Game is an empty class; all its behaviour comes from the SingletonForGameObject base.
 */
using UnityEngine;

namespace DorteRia
{
    public class Game : SingletonForGameObject<Game>
    {
    }
}
