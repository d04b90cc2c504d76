// Stand-ins for Unity's sprite and canvas pieces: a Sprite asset, a SpriteRenderer and a CanvasGroup
// that keep their values; nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
