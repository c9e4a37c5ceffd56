/*
 * Each frame aims the object at the main camera, then turns it 180 degrees about Y.
 */
using UnityEngine;

public class UILookAt : MonoBehaviour
{
    void Update()
    {
        transform.LookAt(Camera.main.transform.position);
        transform.Rotate(0,180,0);
    }
}
