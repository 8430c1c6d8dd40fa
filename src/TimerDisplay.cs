/*
 * Writes an mm:ss:t time into every Text in textGroup, redrawing only when the tenths digit
 * changes unless forceRefresh is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerDisplay : MonoBehaviour
{
    public Text[] textGroup;
    public int maxMinutes;

    private const int maxSeconds = 59;
    private const int maxMilliseconds = 999;
    private int lastDeciseconds = 0;

    public void SetTimer(int minutes, int seconds, int milliseconds, bool forceRefresh = false)
    {
        // Any time past maxMinutes shows as maxMinutes:59:9.
        if (minutes > maxMinutes)
        {
            minutes = maxMinutes;
            seconds = maxSeconds;
            milliseconds = maxMilliseconds;
        }
        // Example: 3 min, 7 s and 450 ms give a tenths digit of 4 and the text 03:07:4.
        // lastDeciseconds starts at 0, so a first call whose tenths digit is 0 draws nothing
        // unless it is forced.
        int newDeci = milliseconds / 100;
        if (!forceRefresh && newDeci == lastDeciseconds)
        {
            return;
        }
        string newTime = string.Format("{0:D2}:{1:D2}:{2:D1}", minutes, seconds, newDeci);
        for (int i = 0; i < textGroup.Length; i++)
        {
            textGroup[i].text = newTime;
        }
        lastDeciseconds = newDeci;
    }
}
