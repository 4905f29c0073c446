/*
 * Lets a coroutine yield on a Task. Unity polls keepWaiting each frame, and it turns false once
 * the task has completed, faulted or been canceled.
 */
using System.Threading.Tasks;
using UnityEngine;

public class WaitForTask : CustomYieldInstruction
{
    private Task task;

    public WaitForTask(Task task)
    {
        this.task = task;
    }

    public override bool keepWaiting
    {
        get
        {
            if(!task.IsCompleted)
                return true;
            
            return false;
        }
    }
}
