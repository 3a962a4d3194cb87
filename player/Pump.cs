// Runs the task continuations that the game chains on the SDK stand-ins on the frame's thread, in order, until none is left:
// between frames, as Unity's main thread would, and not on pool threads that race the frames.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public class Pump : TaskScheduler
{
	readonly Queue<Task> queue = new Queue<Task>();
	protected override void QueueTask(Task _task) { lock (queue) queue.Enqueue(_task); }
	protected override bool TryExecuteTaskInline(Task _task, bool _queued) { return false; }
	protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }

	public void Run(Action _action)
	{
		Task.Factory.StartNew(_action, CancellationToken.None, TaskCreationOptions.None, this);
		while (true)
		{
			Task t;
			lock (queue) { if (queue.Count == 0) return; t = queue.Dequeue(); }
			TryExecuteTask(t);
			if (t.Exception != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(t.Exception.InnerException).Throw();
		}
	}
}
