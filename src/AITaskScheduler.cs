/*
 * Schedules prioritised AITask entries on each UpdateTasks call: running tasks that may no longer
 * run are stopped, allowed tasks are started only after the whole list is checked, and then every
 * running task gets OnUpdate. Entries are checked in the order they were added.
 */
using System.Collections.Generic;

public class AITaskScheduler
{
    private List<TaskEntry> taskEntries;
    private List<TaskEntry> executingTasks;

    public AITaskScheduler()
    {
        taskEntries = new List<TaskEntry>();
        executingTasks = new List<TaskEntry>();
    }

    public void AddTask(int _i1, AITask _eai)
    {
        taskEntries.Add(new TaskEntry(_i1, _eai));
    }

    public void UpdateTasks()
    {
        var _list = new List<TaskEntry>();
        foreach (var entry in taskEntries)
        {
            if (executingTasks.Contains(entry))
            {
                // A task that fails here is stopped and removed, then falls through and can be
                // started again in the same call if CanStart is true.
                if (CanUse(entry) && entry.task.CanContinue())
                {
                    continue;
                }

                entry.task.OnStop();
                executingTasks.Remove(entry);
            }

            if (CanUse(entry) && entry.task.CanStart())
            {
                _list.Add(entry);
                executingTasks.Add(entry);
            }
        }

        foreach (var entry in _list)
        {
            entry.task.OnStart();
        }

        foreach (var entry in executingTasks)
        {
            entry.task.OnUpdate();
        }
    }

    /// <summary>
    /// Blocked by any other running entry with the same or a lower priority number whose MutexBits
    /// overlap, or by a running non-interruptible entry with a higher number whatever its bits; so
    /// with overlapping bits, priority 1 displaces priority 5.
    /// </summary>
    private bool CanUse(TaskEntry _entry)
    {
        foreach (var entry in taskEntries)
        {
            if (entry == _entry)
            {
                continue;
            }

            if (_entry.priority >= entry.priority)
            {
                if (executingTasks.Contains(entry) && !AreTasksCompatible(_entry, entry))
                {
                    return false;
                }
            }
            else if (executingTasks.Contains(entry) && !entry.task.IsInterruptible())
            {
                return false;
            }
        }

        return true;
    }

    private bool AreTasksCompatible(TaskEntry _first, TaskEntry _second)
    {
        return (_first.task.MutexBits & _second.task.MutexBits) == 0;
    }

    public List<TaskEntry> GetRunningTasks()
    {
        return executingTasks;
    }
}
