/// <summary>
/// Base for a behaviour task driven by AITaskScheduler: subclasses supply CanStart and may override
/// the start, update and stop hooks, while MutexBits and IsInterruptible decide which tasks may run
/// together.
/// </summary>
public abstract class AITask
{
    public Entity2 Entity;
    private int mutexBits;

    public abstract bool CanStart();

    public AITask()
    {
    }

    public int MutexBits
    {
        get
        {
            return this.mutexBits;
        }
        set
        {
            this.mutexBits = value;
        }
    }

    public virtual void SetOwner(Entity2 _theEntity)
    {
        this.Entity = _theEntity;
    }

    public virtual void OnReceiveMessage(string _par1)
    {
    }

    public virtual void OnReceiveNotice(string _par2)
    {
    }

    /// <summary>
    /// By default a running task keeps going only while its start condition still holds.
    /// </summary>
    public virtual bool CanContinue()
    {
        return this.CanStart();
    }

    public virtual bool IsInterruptible()
    {
        return true;
    }

    public virtual void OnStart()
    {
    }

    public virtual void OnStop()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual bool IsPathAcceptable(NodeCursor _path)
    {
        return false;
    }
}
