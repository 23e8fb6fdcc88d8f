/*
 * Turns Unity's default logger on or off at Start from the ActivateLog flag.
 */
using UnityEngine;

public class LoggerConfig : MonoBehaviour
{
    private static ILogger logger = Debug.logger;
    public bool ActivateLog = false;

    void Start()
    {
        logger.logEnabled = ActivateLog;
    }
}
