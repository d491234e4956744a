using UnityEngine;

/// <summary>
/// Crash reporting: while exceptionLogging is on, every exception the game logs is recorded as an
/// error in the game's log (LogMan), tagged with the player's id.
/// </summary>
public class CrashManager
{
    /// <summary>
    /// The player the reports belong to: the device id at start, the server's player id after login.
    /// </summary>
    public string userId = "";

    private bool m_ExceptionLogging;
    private bool m_Reporting;

    public bool exceptionLogging
    {
        get { return m_ExceptionLogging; }
        set
        {
            if (value == m_ExceptionLogging)
            {
                return;
            }
            m_ExceptionLogging = value;
            if (value)
            {
                Application.logMessageReceived += OnLogMessage;
            }
            else
            {
                Application.logMessageReceived -= OnLogMessage;
            }
        }
    }

    /// <summary>
    /// Stops listening (the game calls it as it quits).
    /// </summary>
    public void Unsubscribe()
    {
        exceptionLogging = false;
    }

    private void OnLogMessage(string condition, string stackTrace, LogType type)
    {
        // A report that itself logs an exception is not reported again.
        if (type != LogType.Exception || m_Reporting)
        {
            return;
        }

        m_Reporting = true;
        try
        {
            Singleton<LogMan>.Instance.ErrorRecord("crash", "exception", 0, string.Format("[{0}] {1}", userId, condition));
        }
        finally
        {
            m_Reporting = false;
        }
    }
}
