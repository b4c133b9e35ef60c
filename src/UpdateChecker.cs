using UnityEngine;

public class UpdateChecker : MonoBehaviour
{
    public StatusBarController statusBar;
    public bool startupCheckRan;

    // Runs only when the user left "check on startup" on; this build has no update service to ask.
    public void StartupCheck()
    {
        if (!UserPreferences.GetUpdateCheckOnStartup(true)) return;
        startupCheckRan = true;
    }
}
