/*
 * Remembers an expression chosen from the UI and applies it to the local player's EntityExpression
 * when this component is disabled, then clears the choice. The EntityExpression reference is found
 * lazily through NetPlayers' local player and cached.
 */
using UnityEngine;

public class ExpressionSelection : MonoBehaviour
{
    private EntityExpression _entityExpression;

    private EntityExpressionType _currentExpression;

    // This method is called by the UI event, and it sets the current expression to the one selected.
    public void SetCurrentExpression(string expressionName)
    {
        // A name that does not parse leaves the earlier choice in place.
        if (System.Enum.TryParse(expressionName, out EntityExpressionType expression))
        {
            _currentExpression = expression;
        }
    }

    private void OnDisable()
    {
        TriggerExpression();
    }

    private void TriggerExpression()
    {
        if (_entityExpression == null)
        {
            SetEntityExpressionReference();
        }

        if (_entityExpression)
        {
            _entityExpression.SetExpression(_currentExpression);
        }

        // Clearing to None means a later disable without a new choice sends None.
        _currentExpression = EntityExpressionType.None;
    }

    private void SetEntityExpressionReference()
    {
        if (_entityExpression)
        {
            return;
        }

        var player = SingletonNetwork<NetPlayers>.Instance.GetLocalPlayer();

        if (player == null)
        {
            return;
        }

        _entityExpression = player.GetComponentInChildren<EntityExpression>();
    }
}
