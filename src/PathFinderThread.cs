using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Finds paths off the main thread: FindPath queues a request (a newer one of the same entity
/// replaces it), the worker calculates it, and Update on the main thread gives each entity's
/// navigator its path. Without a started worker, FindPath calculates at once.
/// </summary>
public class PathFinderThread
{
	private class Request
	{
		public Entity2 entity;
		public Vector3 target;
		public float speed;
		public AITask task;
		public NodeCursor path;
	}

	private static PathFinderThread instance;

	public static PathFinderThread Instance
	{
		get
		{
			if (instance == null)
				instance = new PathFinderThread();
			return instance;
		}
	}

	private readonly object sync = new object();
	private readonly List<Request> pending = new List<Request>();
	private readonly List<Request> finished = new List<Request>();
	private readonly HashSet<int> calculating = new HashSet<int>();
	private Thread thread;
	private bool running;

	public void StartWorkerThread()
	{
		if (thread != null)
			return;
		running = true;
		thread = new Thread(work) { IsBackground = true, Name = "PathFinder" };
		thread.Start();
	}

	/// <summary>
	/// Ends the worker and forgets every request.
	/// </summary>
	public static void Cleanup()
	{
		if (instance == null)
			return;
		lock (instance.sync)
		{
			instance.running = false;
			Monitor.PulseAll(instance.sync);
		}
		if (instance.thread != null)
			instance.thread.Join(1000);
		instance = null;
	}

	public void FindPath(Entity2 _entity, Vector3 _target, float _speed, AITask _task)
	{
		Request req = new Request { entity = _entity, target = _target, speed = _speed, task = _task };
		if (thread == null)
		{
			calculate(req);
			apply(req);
			return;
		}
		lock (sync)
		{
			pending.RemoveAll(r => r.entity == _entity);
			pending.Add(req);
			calculating.Add(_entity.entityId);
			Monitor.Pulse(sync);
		}
	}

	public bool IsCalculatingPath(int _entityId)
	{
		lock (sync)
			return calculating.Contains(_entityId);
	}

	/// <summary>
	/// Main thread: the paths found since the last call go to their entities.
	/// </summary>
	public void Update()
	{
		List<Request> done;
		lock (sync)
		{
			if (finished.Count == 0)
				return;
			done = new List<Request>(finished);
			finished.Clear();
		}
		foreach (Request req in done)
			apply(req);
	}

	private static void apply(Request _req)
	{
		if (_req.entity != null && _req.entity.IsAlive() && _req.entity.GetNavigator() != null)
			_req.entity.GetNavigator().SetPath(_req.path, _req.speed);
	}

	private static void calculate(Request _req)
	{
		try
		{
			_req.path = _req.entity.GetNavigator().FindPath(_req.target.x, _req.target.y, _req.target.z);
		}
		catch (Exception e)
		{
			Debug.LogError("Path finding for entity " + _req.entity.entityId + " failed: " + e.Message);
			_req.path = null;
		}
	}

	private void work()
	{
		while (true)
		{
			Request req;
			lock (sync)
			{
				while (running && pending.Count == 0)
					Monitor.Wait(sync);
				if (!running)
					return;
				req = pending[0];
				pending.RemoveAt(0);
			}
			calculate(req);
			lock (sync)
			{
				finished.Add(req);
				if (!pending.Exists(r => r.entity == req.entity))
					calculating.Remove(req.entity.entityId);
			}
		}
	}
}
