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
        
        Timer started = new Timer();
        timer = started;
        // System.Timers.Timer raises Elapsed on a thread-pool thread, so callers queue UI work
        // through Loom. The handler stops its own timer and clears the field only while it still
        // holds that timer, so a timeout started or stopped meanwhile is kept.
        started.Elapsed += (a, b) => {
            action.Invoke();
            started.Stop();
            System.Threading.Interlocked.CompareExchange(ref timer, null, started);
        };
        started.Interval = second*1000;
        started.Start();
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
