/*
 * A lazily created single shared object holding the tutorial settings and the last score; because
 * it lives in a static field rather than in a scene, it persists across scene loads.
 */
using UnityEngine;

public class Global
{
    private static Global _instance;

    public bool tutorial;
    public bool hasSeenTutorial;
    public int lastscore;

    private Global()
    {
        tutorial = true;
        hasSeenTutorial = false;
        lastscore = 0;
    }

    public static Global instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new Global();
            }
            return _instance;

        }
    }
}
