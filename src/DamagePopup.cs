/*
 * A damage number rises at a fixed speed and destroys itself after Duration seconds. Initialize
 * formats the number, and critical hits are shown red and larger.
 */
using TMPro;
using UnityEngine;

public class DamagePopup : MonoBehaviour
{
    public TextMeshPro DamageText;
    public float FloatUpSpeed = 1f;
    public float Duration = 1f;

    private float _timer;

    public void Initialize(float damage, bool isCritical)
    {
        // F0 shows whole numbers only, so 12.6 is displayed as 13.
        DamageText.text = isCritical ? $"<color=red>{damage:F0}</color>" : damage.ToString("F0");
        if (isCritical)
        {
            DamageText.fontSize *= 1.5f;
        }
    }

    private void Update()
    {
        transform.Translate(Vector2.up * (FloatUpSpeed * Time.deltaTime));
        _timer += Time.deltaTime;
        if (_timer >= Duration)
        {
            Destroy(gameObject);
        }
    }
}
