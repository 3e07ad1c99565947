/*
 * A planner action for leaving the mall that always starts and always completes without further
 * checks.
 */
using UnityEngine;

public class LeaveMall : GAction
{
    public override bool PrePerform()
    {
        return true;
    }

    public override bool PostPerform()
    {
        return true;
    }
    
}
