/*
 * Shows a frames-per-second count in a TextMeshPro label, averaged over windows of refreshRate
 * seconds of unscaled time so that time scaling does not skew it.
 */
using TMPro;
using UnityEngine;
using System.Text;

public class DebugFPS : MonoBehaviour
{
    public TextMeshProUGUI fpsText;
    public float refreshRate = 0.5f;

    private int lastFPSInt = -1;
    private float timer;
    private int frameCount;
    private StringBuilder stringBuilder = new StringBuilder(8);
    private const string FPS_SUFFIX = "fps";

    private void Start()
    {
        timer = 0f;
        frameCount = 0;
        // Shows "-1fps" until the first window ends.
        UpdateFPSDisplay(-1);
    }

    private void Update()
    {
        if (fpsText == null) return;

        frameCount++;
        timer += Time.unscaledDeltaTime;

        if (timer >= refreshRate)
        {
            // Frames divided by elapsed time: 30 frames in 0.5 seconds gives 60.
            int currentFPS = Mathf.RoundToInt(frameCount / timer);
            // The label is rebuilt only when the rounded value changes, and the StringBuilder is
            // reused each time.
            if (currentFPS != lastFPSInt)
            {
                lastFPSInt = currentFPS;
                UpdateFPSDisplay(currentFPS);
            }
            timer = 0f;
            frameCount = 0;
        }
    }

    private void UpdateFPSDisplay(int fps)
    {
        if (fpsText == null) return;

        stringBuilder.Clear();
        stringBuilder.Append(fps);
        stringBuilder.Append(FPS_SUFFIX);
        fpsText.text = stringBuilder.ToString();
    }
}
