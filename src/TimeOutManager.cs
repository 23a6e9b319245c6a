using System;
using System.Timers;
using UnityEngine;

/// <summary>
/// One shared timeout. Starting a new one cancels the previous, so at most one is pending.
/// </summary>
public class TimeOutManager {
    private static TimeOutManager timeOutManager;
    private Timer timer;

    public static TimeOutManager GetInstance() {
        if (timeOutManager == null) {
            timeOutManager = new TimeOutManager();
        }
        return timeOutManager;
    }

    public void StartTimeOut(int second, Action action) {
        StopTimeOut();
        
        timer = new Timer();
        // System.Timers.Timer raises Elapsed on a thread-pool thread, so callers queue UI work
        // through Loom.
        timer.Elapsed += (a, b) => {
            action.Invoke();
            timer.Stop();
            timer = null;
        };
        timer.Interval = second*1000;
        timer.Start();
    }

    public void StopTimeOut() {
        try {
            if (timer != null) {
                timer.Stop();
                timer = null;
            }
        } catch (Exception ex) {
            Debug.Log(ex.ToString());
        }
    }
}
