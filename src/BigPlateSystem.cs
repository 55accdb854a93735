/*
 * Empty behaviour: Start and Update do nothing.
 */
using DorteRia;
using UnityEngine;

public class BigPlateSystem : MonoBehaviour
{
    private void Start()
    {
    }

    void Update()
    {
    }
}
