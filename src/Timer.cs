/*
 * Countdown that reports the step on which it reaches zero, then either stops until Reset or
 * reloads setTime.
 */
using System;

[Serializable]
public class Timer
{

    private float currentTime;
    [UnityEngine.SerializeField]
    private float setTime;
    private bool hasStarted;
    [UnityEngine.SerializeField]
    private TimerType myType;
    [UnityEngine.SerializeField]
    private StartType startType;

    private Action callback;

    public enum TimerType
    {
        ManualReset,
        Loop
    }

    public enum StartType
    {
        AutomaticStart,
        ManualStart
    }

    public Timer(float time, TimerType type, Action a_callback = null)
    {
        setTime = time;
        currentTime = time;
        myType = type;
        callback = a_callback;
    }

    /// <summary>
    /// Updates the timer, signals when it is complete.
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    public bool Update(float dt)
    {
        // With AutomaticStart, the first Update loads setTime; with ManualStart, counting waits
        // for Reset.
        if (hasStarted == false && startType == StartType.AutomaticStart)
        {
            Reset();
        }

        // A timer at zero or below never fires, and that includes one whose setTime is 0.
        if (currentTime > 0)
        {
            currentTime -= dt;

            // setTime 2 with dt 0.5 fires on the fourth call. The callback runs before Loop
            // reloads, and any overshoot past zero is dropped.
            if (currentTime <= 0)
            {
                if (callback != null)
                    callback();

                if (myType == TimerType.Loop)
                {
                    currentTime = setTime;
                }

                return true;
            }
        }

        return false;
    }

    public void Reset()
    {
        currentTime = setTime;
        hasStarted = true;
    }

    public void SetCallback(Action a_callback)
    {
        this.callback = a_callback;
    }

}
