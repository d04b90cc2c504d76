/*
 * Each frame moves the face child away from its starting local position along the networked look
 * direction, scaled by _moveRadius.
 */
using UnityEngine;

public class EntityFace : MonoBehaviour
{
    [SerializeField] private float _moveRadius = 0.1f;

    private Entity _entity;
    private Transform _faceContent;
    private Vector2 _initialFacePosition;
    
    private void Awake()
    {
        _entity = GetComponentInParent<Entity>();
        // GetComponentInChildren checks this GameObject first, so this resolves to this object's
        // own Transform.
        _faceContent = GetComponentInChildren<Transform>();
        _initialFacePosition = _faceContent.localPosition.V2();
    }

    private void Update()
    {
        if (_entity == null || _entity.Object == null || !_entity.Object.IsValid) return;

        MoveFace();
    }

    private void MoveFace()
    {
        Vector2 direction = _entity.NetworkedState.lookDirection;
        _faceContent.localPosition = _initialFacePosition + (direction * _moveRadius);
    }
}
