/*
 * Pairs an AI task with its priority; the priority and task properties return references, so
 * writing through them changes the fields.
 */
using System;
using System.Runtime.CompilerServices;

public class TaskEntry
{
	public int Priority;

	public AITask Action;

	public ref int priority => ref Priority;

	public ref AITask task => ref Action;

	public TaskEntry(int _prio, AITask _action)
	{
		Priority = _prio;
		Action = _action;
	}
}
