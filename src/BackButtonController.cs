/*
 * A Unity component whose Start and Update methods perform no work.
 */
using UnityEngine;

public class BackButtonController : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
