using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This is the base class for all goals. Should be derived from and the watcher should take the class as object.
/// </summary>
public abstract class GoalData : ScriptableObject
{
   public string description;
   
   /// <summary>
   /// This event is invoked when the progress of the goal changes
   /// </summary>
   protected UnityEvent<int, bool, int> reachedEvent;
   public bool Achieved { get; set; }

   /// <summary>
   /// The index of the goal that is passed with the event
   /// </summary>
   protected int index;

   public abstract string GetStatus();

   public abstract void Initialize(int index);
   

   public UnityEvent<int, bool, int> ReachedEvent()
   {
      return reachedEvent;
   }

   /// <summary>
   /// Should be called to trigger an event after all listener are subscribed
   /// </summary>
   public void FirstUpdate()
   {
      ValueChanged();
   }
   
   /// <summary>
   /// Subclasses should use this method and invoke the event after a value changed
   /// </summary>
   protected void ValueChanged()
   {
      var result = ReachedGoal();
      Achieved = result.Item1;
      reachedEvent.Invoke(index, result.Item1,result.Item2);
   }

   /// <summary>
   /// Subclasses must implement the check if the goal is reached and a percentage value.
   /// </summary>
   protected abstract (bool, int) ReachedGoal();
}
