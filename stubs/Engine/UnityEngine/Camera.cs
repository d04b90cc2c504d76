// Stand-in for Unity's UnityEngine.Camera: orthographic, mapping a 1920x1080 screen at 100 pixels a
// world unit around its position.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public const float ScreenWidth = 1920f;
        public const float ScreenHeight = 1080f;
        private const float PixelsPerUnit = 100f;

        /// <summary>
        /// The first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsByType<Camera>(FindObjectsSortMode.None))
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                        return camera;
                }
                return null;
            }
        }

        /// <summary>
        /// z is the distance in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 origin = transform.position;
            return new Vector3(
                origin.x + (position.x - ScreenWidth / 2f) / PixelsPerUnit,
                origin.y + (position.y - ScreenHeight / 2f) / PixelsPerUnit,
                origin.z + position.z);
        }
    }
}
