using UnityEngine;

namespace Zalnovan
{
    // Turns a gate-number label towards the camera every frame.
    public class FaceCamera : MonoBehaviour
    {
        void LateUpdate()
        {
            Camera cam = Camera.main;
            if (cam) transform.rotation = Quaternion.LookRotation(transform.position - cam.transform.position);
        }
    }
}
