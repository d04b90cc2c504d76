/*
 * Plays animator expression triggers on every peer through a Fusion RPC, and skips new expressions
 * locally while the animator's chat flag is set.
 */
using UnityEngine;
using Fusion;

public class EntityExpression : NetworkBehaviour
{
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponentInParent<Animator>();
    }

    public void SetExpression(EntityExpressionType expressionType)
    {
        if (_animator.GetBool("IsChatting")) return;
        RPC_SetExpression(expressionType);
    }

    [Rpc(sources: RpcSources.All, targets: RpcTargets.All)]
    public void RPC_SetExpression(EntityExpressionType expressionType)
    {
        // The enum member's name is the trigger name, so each value needs a matching animator
        // trigger.
        _animator.SetTrigger(expressionType.ToString());
    }

    public void StartChat()
    {
        _animator.SetBool("IsChatting", true);
        _animator.SetTrigger("StartChat");
    }

    public void EndChat()
    {
        _animator.SetBool("IsChatting", false);
    }
}
