namespace RENVAREX.EvveTix.BridgeShared.Security
{
    using System;

    /// <summary>
    /// Counts five-second ticks of idleness and raises TimedOut once the limit is reached.
    /// </summary>
    public class SessionTimer
    {
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(SessionTimer).Name);
        public event TimedOutHandler TimedOut;

        System.Threading.Timer _timeoutTimer;
        const Int32 _tickMinutesFactor = 60;
        const Int32 _tickAfterSeconds = 5;
        Int32 _idleTimeoutMinutes;
        Int32 _maxIdleTicks;
        Int32 _currentIdleTicks;
        SessionTimerStatuses _currentStatus;

        public SessionTimerStatuses CurrentStatus
        {
            get
            {
                return _currentStatus;
            }
        }

        /// <summary>Constructor for the SessionTimer class takes the idle timeout setting to determine how long to inactivity 
        /// occurs before signaling the session has ended.</summary>
        /// <param name="idleTimeoutMinutes">The maximum number of inactive minutes before the session is to time out. Must be
        /// greater than zero.</param>
        public SessionTimer(Int32 idleTimeoutMinutes)
        {
            if(idleTimeoutMinutes > 0)
            {
                _idleTimeoutMinutes = idleTimeoutMinutes;
                // Ticks per minute are 60 / 5 = 12, so a 15 minute timeout gives 15 × 12 = 180
                // ticks.
                _maxIdleTicks = _idleTimeoutMinutes * (_tickMinutesFactor / _tickAfterSeconds);
                // A due time of zero fires the first tick at once, so the first interval counts as
                // idle straight away.
                _timeoutTimer = new System.Threading.Timer(Timer_Ticked, null, 0, _tickAfterSeconds * 1000);
            }
            else
            {
                throw new ArgumentException("The idleTimeoutMinutes must be greater than zero.");
            }
        }

        /// <summary>Resets the idle ticks counter to zero meaning that the user started a new activity and is NOT idle.</summary>
        public void ResetTimer()
        {
            // Also clears a Paused status, because this sets Running.
            _currentIdleTicks = 0;
            _currentStatus = SessionTimerStatuses.Running;
        }

        private void Timer_Ticked(object sender)
        {
            // If timer is not paused, increment tick...
            if (_currentStatus != SessionTimerStatuses.Paused)
            {
                _currentIdleTicks++;
            }

            // Check if the idle time has exceeded...
            if (_currentIdleTicks >= _maxIdleTicks)
            {
                // Disposing here stops further ticks, so TimedOut is raised at most once per
                // timer.
                _timeoutTimer.Dispose();
                SessionTimedOut();
            }
        }

        private void SessionTimedOut()
        {
            // Clearing the counters leaves the timer inert; a new SessionTimer is needed for the
            // next session.
            _idleTimeoutMinutes = 0;
            _maxIdleTicks = 0;
            _currentIdleTicks = 0;
            _currentStatus = SessionTimerStatuses.TimedOut;

            // Notify the client user of the Session Timed Out event occured.
            OnSessionTimedOut(new EventArgs());
        }

        protected void OnSessionTimedOut(EventArgs e)
        {
            if (TimedOut != null)
            {
                TimedOut(this, e);
            }
        }

    }
}
