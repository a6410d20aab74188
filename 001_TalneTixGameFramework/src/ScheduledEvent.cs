using System;
using System.Linq;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// Defines an event that should occur some number of seconds in the future.
   /// </summary>
   public class ScheduledEvent
   {
      /// <summary>
      /// The time of the scheduled event. This value is used to sort ScheduledComponent objects.
      /// </summary>
      public float Time;

      /// <summary>
      /// The method to call when this scheduled event should occur.
      /// </summary>
      public Action Action;

      /// <summary>
      /// A flag indicating whether the event for this object has been fired. If it has been fired
      /// the ScheduledComponent will remove the object from the list of scheduled events.
      /// </summary>
      public bool IsFired;

      /// <summary>
      /// Creates an empty instance of the ScheduledEvent. Time will be -1 and Action will be null.
      /// </summary>
      public ScheduledEvent()
      {
         // A time of -1 marks an event whose schedule has not been set.
         Time = -1;
         Action = null;
         IsFired = false;
      }

      /// <summary>
      /// Initializes the time and action associated with this event.
      /// </summary>
      /// <param name="time">The time that the event should occur, relative to the time the
      /// object was added to the ScheduledComponent.</param>
      /// <param name="action">The method to call when the event should occur.</param>
      public ScheduledEvent (float time, Action action)
      {
         // The time is counted from when the event was added to the ScheduledComponent, not from
         // the game start.
         Time = time;
         Action = action;
         // A new event always starts unfired.
         IsFired = false;
      }
   }
}
