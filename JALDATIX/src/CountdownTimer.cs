/*
 * Tracks the time left until a deadline set relative to now, and caches the latest whole-number
 * reading in LastCountdown.
 */
using System;
public class CountdownTimer
{
    protected DateTime _dt;
    protected long _last;

	public CountdownTimer(int countdown)
	{
		Countdown = countdown;
	}
	
	public CountdownTimer()
	{
		Countdown = 0;
	}

    public long Countdown
    {
        get
        {
            double dt = Utils.Countdown(_dt);
            _last = (long) dt;
            // Keeps an unexpired timer from reading zero: a remaining 0.4 truncates to 0 and is
            // bumped to 1, while negatives clamp to 0.
            if (_last == 0 && dt > 0)
            {
                _last = 1;
            }
            else if (_last < 0)
            {
                _last = 0;
            }
            return _last;
        }
        set
        {
			_dt = Utils.ParseTimeFromNow(value);
            _last = value;
        }
    }

    public long LastCountdown
    {
        get
        {
            return _last;
        }
    }
}
