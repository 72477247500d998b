/*
 * Places this object once at a fixed spot in front of a UI camera. It goes 18 units along the ray
 * through the given viewport point and faces along that ray, so (0.5, 0.5) puts it at the center
 * of the view.
 */
using UnityEngine;

public class ScreenPoser : MonoBehaviour
{
    /// <summary>
    /// Make sure this is not null or you'll get some nasty exceptions.
    /// </summary>
    public Camera uiCamera;

    /// <summary>
    /// Position in the viewport of the camera, where 0,0 is bottom left and 1,1 is top right of the camera.
    /// </summary>
    public Vector2 position;

    protected void Start()
    {
        updatePosition();
        useGUILayout = false;
    }

    private void updatePosition()
    {
        var _transform = transform;
        var ray = uiCamera.ViewportPointToRay(position);
        _transform.position = ray.origin + ray.direction * 18;
        _transform.rotation = Quaternion.LookRotation(ray.direction);

        // The component switches itself off after placing, so later changes to position or screen
        // size have no effect unless updatePosition runs again.
        enabled = false;
    }

    #region DEBUG!

    protected void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere( this.transform.position, 0.5f);
    }

    #endregion
}
