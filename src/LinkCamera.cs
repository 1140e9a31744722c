/*
 * Each frame, copies the linked camera's position and its projection, clipping, depth and viewport
 * settings onto the camera on this object, so both draw from one viewpoint.
 */
using UnityEngine;

public class LinkCamera : MonoBehaviour
{
    public Camera _linkedCamera;
    Camera _thisCamera;

    void Start()
    {
        _thisCamera = GetComponent<Camera>();
    }

    void  Update()
    {
        _thisCamera.transform.position = _linkedCamera.transform.position;

        _thisCamera.fieldOfView = _linkedCamera.fieldOfView;
        _thisCamera.nearClipPlane = _linkedCamera.nearClipPlane;
        _thisCamera.farClipPlane = _linkedCamera.farClipPlane;
        _thisCamera.depth = _linkedCamera.depth;
        _thisCamera.aspect = _linkedCamera.aspect;
        _thisCamera.rect = _linkedCamera.rect;
        _thisCamera.pixelRect = _linkedCamera.pixelRect;
        // Setting the view matrix overrides the transform, so this camera also takes the linked
        // camera's rotation although only position is copied above.
        _thisCamera.worldToCameraMatrix = _linkedCamera.worldToCameraMatrix;
        _thisCamera.projectionMatrix = _linkedCamera.projectionMatrix;
    }
}
