/// <summary>
/// Delegate for a task that takes no parameters and returns nothing.
/// </summary>
public delegate void SingleTask();
