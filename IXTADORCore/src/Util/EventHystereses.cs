/*
 * Debounces a burst of events into one pair of callbacks. The first event runs activeAction at
 * once and starts a one-shot timer; each later event pushes the timer back, and when the timer
 * fires quiesentAction runs. A null timer field marks the idle state, so the next event after
 * expiry starts a new burst. The timer field is only read or written under lock(this). The quiet
 * callback runs on a thread-pool thread.
 */
using System;
using System.Threading;

namespace ValbeLia.IxtadorCore.Util
{
  public class EventHystereses
  {
    private Timer eventTimer;

    private int hysteresesDuration;
    private readonly Action activeAction;
    private readonly Action quiesentAction;
    /// <summary>
    /// OnEvent() copies this back into hysteresesDuration before scheduling, so every delay uses
    /// the constructor's value.
    /// </summary>
    private int orginalDuration;

    public EventHystereses( Action activeAction, Action quiesentAction, int hysteresesDuration)
    {
      this.activeAction = activeAction.VerifyMandatoryArgument("activeAction");
      this.quiesentAction = quiesentAction.VerifyMandatoryArgument("quiesentAction");
      // Zero is kept and makes the timer fire almost at once; only negative values fall back to
      // 3000 ms.
      if (hysteresesDuration < 0)
        hysteresesDuration = 3000; // 3 seconds - if passed negative
      this.orginalDuration = this.hysteresesDuration = hysteresesDuration;
    }

    public void OnEvent(int duration)
    {
      this.hysteresesDuration = duration;
    }

    public void OnEvent(Object sender, EventArgs e)
    {
      // ReSharper disable once ExplicitCallerInfoArgument
      this.OnEvent();
    }

    public void OnEvent()
    {
      Boolean doActiveAction = false;
      Timer safeEventTimer = null;
      hysteresesDuration = orginalDuration;

      // The lock guards timer creation and rescheduling. Actions run outside it, so they may raise events
      // again without deadlocking.
      lock (this)
      {
        if (eventTimer == null)
        {
          // Timeout.Infinite as the period makes the timer one-shot. Only the event that creates
          // it runs activeAction.
          eventTimer = new Timer(this.OnTimerExpiration, null, hysteresesDuration, Timeout.Infinite);
          doActiveAction = true;
        }
        else
        {
          // Change restarts the countdown from now. For example, with 3000 ms, events at 0 and
          // 2000 ms make the quiet action run at about 5000 ms.
          eventTimer.Change(hysteresesDuration, Timeout.Infinite);
        }

        safeEventTimer = eventTimer;
      }

      if (doActiveAction)
      {
        this.activeAction.Invoke();
      }
    }
    
    /// <summary>
    /// Makes a pending quiet action run right away by rescheduling the timer to 0. It does nothing
    /// when idle.
    /// </summary>
    public void Expire()
    {
      Timer safeEventTimer = null;

      lock (this)
      {
        safeEventTimer = eventTimer;

        if (safeEventTimer != null)
        {
          safeEventTimer.Change(0, Timeout.Infinite);
        }
      }
    }

    private void OnTimerExpiration(Object o)
    {
      Timer safeEventTimer = null;
      lock (this)
      {
        safeEventTimer = this.eventTimer;
        // Clearing the field under the lock means an event that arrives during quiesentAction
        // starts a new burst and runs activeAction again.
        this.eventTimer = null;   
      }
      
      if (safeEventTimer != null)
      {
        safeEventTimer.Dispose();
      }

      this.quiesentAction.Invoke();
    }
  }
}
