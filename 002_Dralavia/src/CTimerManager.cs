/*
 * Runs callbacks after a wall-clock time or after a number of manager updates. The Add methods
 * append STimer objects and return them. Each OnUpdateManager calls Update on every timer with one
 * shared UTC time, and a timer is removed when Update reports it finished. Inside its callback a
 * timer can reschedule itself to stay in the list.
 */
using System;
using System.Collections.Generic;

public class CTimerManager : CDralaviaManagerBase
{
    private static CTimerManager m_Instance = null;
    private List<STimer>         m_Timers   = new List<STimer>();

    #region Properties
    public static CTimerManager Instance { get { return m_Instance; } }
    #endregion

    #region Public Methods

    public void Clear()
    {
        m_Timers.Clear();
    }

    protected override void OnAddManager()
    {
        m_Instance = this;
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);
        // UtcNow is wall-clock time, so timers ignore Unity's time scale and keep counting while
        // the game is paused.
        DateTime Now = DateTime.UtcNow;

        if (m_Timers.Count > 0)
        {
            for (int TimerCount = m_Timers.Count, i = 0; i < TimerCount; ++i)
            {
                if (m_Timers[i].Update(Now))
                {
                    // Steps back and refreshes the count so the timer that shifts into this slot
                    // is not skipped.
                    m_Timers.RemoveAt(i--);
                    TimerCount = m_Timers.Count;
                }
            }
        }
    }

    protected override void OnRemoveManager()
    {
        m_Instance = null;
    }

    //@brief Adds a timer that will perform the given callback when triggered, even if the scene changed
    public STimer AddWaitForUpdates(string _Identifier, Int32 _UpdatesToWait, Action<STimer> _Callback)
    {
        // If the assert does not stop it, a value of 0 leaves the constructor's DateTime.MinValue
        // trigger time in charge, so the callback still runs on the next update; a value of 1 also
        // fires on the next update.
        CDralaviaDebug.Assert(_UpdatesToWait > 0, "TimerManager: Executing after 0 updates (=right now) not supported!");

        STimer NewTimer = new STimer(_Identifier, _UpdatesToWait, _Callback);
        m_Timers.Add(NewTimer);

        return NewTimer;
    }

    public STimer AddTimer(string _Identifier, float _Seconds, Action<STimer> _Callback)
    {
        STimer NewTimer = new STimer(_Identifier, DateTime.UtcNow + TimeSpan.FromSeconds(_Seconds), _Callback);
        m_Timers.Add(NewTimer);

        return NewTimer;
    }

    public STimer AddTimer(string _Identifier, TimeSpan _TimeSpan, Action<STimer> _Callback)
    {
        STimer NewTimer = new STimer(_Identifier, DateTime.UtcNow + _TimeSpan, _Callback);
        m_Timers.Add(NewTimer);

        return NewTimer;
    }

    public STimer AddTimer(string _Identifier, DateTime _TriggerTime, Action<STimer> _Callback)
    {
        STimer NewTimer = new STimer(_Identifier, _TriggerTime, _Callback);
        m_Timers.Add(NewTimer);

        return NewTimer;
    }

    /// <summary>
    /// Compares by reference and returns false if the timer is not in the list.
    /// </summary>
    public bool RemoveTimer(STimer _Timer)
    {
        try
        {
            return m_Timers.Remove(_Timer);
        }
        catch (InvalidOperationException)
        {
            // Remove might throw an InvalidOperationException if it's already removed because it just got triggered
        }

        return false;
    }
    #endregion Public Methods

    #region Helper Structs
    public class STimer
    {
        public DateTime m_TriggerTime;
        public Int32 m_UpdatesToWait;
        public Action<STimer> m_Callback;
        public String m_Identifier;

        internal STimer(string _Identifier, DateTime _TriggerTime, Action<STimer> _Callback)
        {
            // A value of -1 skips the update-count branch in Update, so only the trigger time
            // decides.
            m_UpdatesToWait = -1;
            m_Identifier = _Identifier;
            m_TriggerTime = _TriggerTime;
            m_Callback = _Callback;
        }

        internal STimer(string _Identifier, Int32 _UpdatesToWait, Action<STimer> _Callback)
        {
            m_TriggerTime = DateTime.MinValue;
            m_Identifier = _Identifier;
            m_UpdatesToWait = _UpdatesToWait;
            m_Callback = _Callback;
        }

        public void RepeatAfterUpdates(Int32 _UpdatesToWait)
        {
            CDralaviaDebug.Assert(_UpdatesToWait > 0, "TimerManager: Executing after 0 updates (=right now) not supported!");
            m_UpdatesToWait = _UpdatesToWait;
        }

        public void RepeatAfterSeconds(float _Seconds)
        {
            m_TriggerTime = DateTime.UtcNow + TimeSpan.FromSeconds(_Seconds);
        }

        internal void OnTrigger()
        {
            if (m_Callback != null)
            {
                m_Callback.Invoke(this);
            }
        }

        public void SetCompleted()
        {
            // Sends the timer through the update-count branch: the next Update drops the count to
            // 0, invokes the callback and removes the timer unless the callback repeats by
            // updates.
            m_UpdatesToWait = 1;
        }

        internal bool Update(DateTime _Now)
        {
            if (m_UpdatesToWait > 0)
            {
                --m_UpdatesToWait;

                if (m_UpdatesToWait == 0)
                {
                    OnTrigger();

                    // A count still at 0 means the callback did not call RepeatAfterUpdates, so
                    // the timer is removed; RepeatAfterSeconds here does not keep it.
                    return m_UpdatesToWait == 0;
                }
                return false;
            }

            if (m_TriggerTime <= _Now)
            {
                OnTrigger();

                // Compared with the time taken before the callback, so a RepeatAfterSeconds with a
                // positive delay moves the trigger past it and keeps the timer, while
                // RepeatAfterUpdates alone leaves it to be removed.
                return m_TriggerTime <= _Now;
            }

            return false;
        }
    }
    #endregion
}
