using UnityEngine;

/// <summary>
/// Pauses the game while something covers it, such as a More Apps page.
/// </summary>
public static class ApplicationPauser
{
    public static void Pause(bool pauseAudio)
    {
        Time.timeScale = 0;
        if (pauseAudio)
            AudioListener.pause = true;
    }

    public static void Unpause(bool unpauseAudio)
    {
        Time.timeScale = 1;
        if (unpauseAudio)
            AudioListener.pause = false;
    }
}
