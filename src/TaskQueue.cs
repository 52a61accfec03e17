/*
 * Runs tasks one at a time. A task starts when it reaches the head and stays there while it runs,
 * and its end callback dequeues it and starts the next.
 */
using System.Collections.Generic;

public class TaskQueue
{
	public void EnqueueTask(TaskQueue.Task task)
	{
		if (task.OnTaskEnd == null)
		{
			// Tasks without their own callback report to this queue; a custom callback must call
			// DequeueTask itself or the queue stalls.
			task.OnTaskEnd = new TaskQueue.OnTaskEndDelegate(this.OnTaskEnd);
		}
		this._taskQueue.Enqueue(task);
		// A count of 1 means the queue was empty, so nothing is running and this task starts at
		// once.
		if (this._taskQueue.Count == 1)
		{
			task.Execute();
		}
	}

	public void DequeueTask()
	{
		// This throws on an empty queue, so it must be called once per finished task.
		TaskQueue.Task task = this._taskQueue.Dequeue();
		if (this._taskQueue.Count > 0 && this._taskQueue.Peek() != null)
		{
			this._taskQueue.Peek().Execute();
		}
	}

	public void OnTaskEnd(bool success, TaskQueue.Task task)
	{
		this.DequeueTask();
	}

	public int Count
	{
		get
		{
			return this._taskQueue.Count;
		}
	}

	private readonly Queue<TaskQueue.Task> _taskQueue = new Queue<TaskQueue.Task>();

	public delegate void OnTaskEndDelegate(bool success, TaskQueue.Task task);

	public abstract class Task
	{
		protected Task(TaskQueue.OnTaskEndDelegate onTaskEnd = null)
		{
			this.OnTaskEnd = onTaskEnd;
		}

		public abstract void Execute();

		public TaskQueue.OnTaskEndDelegate OnTaskEnd;
	}
}
