/*
 * Moves this object after each frame's updates to a fixed offset from an assigned target, either
 * snapping there or easing toward it depending on a user setting.
 */
using UnityEngine;

public class CameraFollow : Singleton<CameraFollow>
{
    private Transform _target;
    /// <summary>
    /// Only z differs from the target, placing the camera 10 units behind it along z.
    /// </summary>
    private Vector3 _offset = new Vector3(0f, 0f, -10f);
    private float _smoothTime = 0.25f;
    private Vector3 _velocity = Vector3.zero;

    private void LateUpdate()
    {
        // Ignore camera update if no target is set
        if (_target == null)
            return;

        Vector3 targetPosition = _target.position + _offset;

        bool smoothFollow = SettingsManager.Instance.GetSettingsData().SmoothCameraFollow;

        if (smoothFollow)
        {
            targetPosition = Vector3.SmoothDamp(
                transform.position,
                targetPosition,
                ref _velocity,
                _smoothTime
            );
        }

        // Apply the calculated position to the camera
        transform.position = targetPosition;
    }

    public void SetTarget(Transform target)
    {
        _target = target;
    }
}
