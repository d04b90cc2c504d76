/*
 * A persistent singleton that returns the input action asset assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class InputManager : SingletonPersistent<InputManager>
{
    [SerializeField] private InputActionAsset _inputActions;

    public InputActionAsset GetInputAction()
    {
        return _inputActions;
    }
}
