/*
 * Runs registered callbacks in batches grouped by integer priority. The lowest number runs first,
 * and one completion callback fires when every batch is finished. AddTaskToExecute files each Task
 * under its priority and counts it in a shared TaskAggregatorProgress. ExecuteAll queues the
 * sorted priorities and starts the first batch. Each Task passes a TaskHandle to its function, and
 * the function reports completion through TaskHandle.Done, which raises the Task's event into
 * OnTaskExecuted. A batch starts only after every task of the previous batch has called Done,
 * whether a task finishes synchronously or later. Tasks can only be added before ExecuteAll, and
 * an aggregator runs once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Game.Core.Common
{
using LogUtil = TitanUtil.Log;

public sealed class TaskAggregator
{
	#region Sub Class
	public sealed class TaskAggregatorProgress
	{
	public TaskAggregatorProgress()
		: base()
	{
		NumTaskToExecuteAtCurrPriority = 0;
		NumTaskExecutedAtCurrPriority = 0;
		NumTaskToExecute = 0;
		NumTaskExecuted = 0;
	}
	public int NumTaskToExecuteAtCurrPriority { get; set; }
	public int NumTaskExecutedAtCurrPriority { get; set; }
	public int NumTaskToExecute { get; set; }
	public int NumTaskExecuted { get; set; }
	public float Progress
	{
		// With 4 tasks and 3 executed this gives 0.75; with no tasks it reports 1, so an empty
		// aggregator reads as complete.
		get { return NumTaskToExecute > 0 ? ((float)NumTaskExecuted / (float)NumTaskToExecute) : 1; }
	}
	public bool IsCurrPriorityDone()
	{
		return NumTaskExecutedAtCurrPriority == NumTaskToExecuteAtCurrPriority;
	}
	public bool IsAllDone()
	{
		return NumTaskExecuted == NumTaskToExecute;
	}
	}

	public sealed class Task
	{
	public delegate void TaskEventHandler(Task task);

	public Task(TaskAggregatorProgress aggregatorProgress, TaskFunc func, params object[] args)
	{
		AggregatorProgress = aggregatorProgress;
		Func = func;
		Args = args;
		State = TaskState.NotExecuted;
		_handle = new TaskHandle(this);
	}
	public TaskAggregatorProgress AggregatorProgress { get; private set; }
	public TaskFunc Func { get; private set; }
	public object[] Args { get; private set; }
	public TaskState State { get; private set; }
	public void Execute()
	{
		// Guards against running a task twice; only the first Execute calls the function.
		if (State != TaskState.NotExecuted) {
			return;
		}
		State = TaskState.Executing;
		// The function gets the handle rather than the Task, and its batch advances only once it
		// calls Done on that handle.
		Func(_handle, Args);
	}
	public void Done()
	{
		// Done before Execute, or a second Done, is ignored, so each task is counted as finished
		// at most once.
		if (State != TaskState.Executing) {
			return;
		}
		State = TaskState.Executed;
		TaskEvent(this);
	}
	public void RegisterTaskEventHandler(TaskEventHandler handler)
	{
		TaskEvent += handler;
	}
	public void DeregisterTaskEventHandler(TaskEventHandler handler)
	{
		TaskEvent -= handler;
	}
	
	private event TaskEventHandler  TaskEvent;
	private TaskHandle _handle;
	}
	#endregion

	#region Definition	
	public delegate void TaskFunc(TaskHandle handle, params object[] args);
	public delegate void CbExecuteAllTasks(params object[] args);
	#endregion
	
	#region Private Variable	
	private TaskAggregatorProgress _progress;
	private SortedDictionary<int, List<Task>> _priorityTasks;
	private Queue _priorityQueue;
	private CbExecuteAllTasks _cb;	
	private object[] _cbArgs;	
	#endregion	
	
	#region Life Cycle Function
	public TaskAggregator()
	{
		_progress = new TaskAggregatorProgress();
		// The comparer sorts keys in ascending order, so priorities added as 5, 0, 2 run as 0, 2,
		// 5.
		_priorityTasks = new SortedDictionary<int, List<Task>>(new TaskPriorityComparer());
		_priorityQueue = new Queue();
		_cb = null;
		_cbArgs = null;
		IsExecuting = false;
		IsExecuted = false;
	}
	#endregion
	
	#region Public Function	
	public bool IsExecuting { get; private set; }
	public bool IsExecuted { get; private set; }
	public void AddTaskToExecute(TaskFunc func, int priority, params object[] args)
	{
		// Tasks added once execution has started or finished are dropped without notice.
		if (IsExecuting || IsExecuted) {
			return ;
		}
		if (!_priorityTasks.ContainsKey(priority)) {
			_priorityTasks[priority] = new List<Task>();
		}
		_priorityTasks[priority].Add(new Task(_progress, func, args));
		_progress.NumTaskToExecute ++;
	}
	public void ExecuteAll(CbExecuteAllTasks cb, params object[] args)
	{
		if (IsExecuting || IsExecuted) {
			return ;
		}
		IsExecuting = true;
		_cb = cb;
		_cbArgs = args;
		// With no tasks, the completion callback fires at once, inside ExecuteAll.
		if (_progress.NumTaskToExecute == 0) {
			OnAllTasksExecuted();
		}
		else {
			// Every priority is queued up front; ExecuteNextPriority takes one per finished batch.
			foreach (int priority in _priorityTasks.Keys) {
				_priorityQueue.Enqueue(priority);
			}
			ExecuteNextPriority();
		}
	}
		
	#endregion
	
	#region Private Function
	private void ExecuteNextPriority()
	{
		if (_priorityQueue.Count == 0) {
			return ;
		}
		int priority = (int)_priorityQueue.Dequeue();
		List<Task> tasks = _priorityTasks[priority];
		// The batch counters are reset before any task runs, because a task that calls Done inside
		// Execute already increments them.
		_progress.NumTaskToExecuteAtCurrPriority = tasks.Count;
		_progress.NumTaskExecutedAtCurrPriority = 0;
		foreach (Task task in tasks) {
			task.RegisterTaskEventHandler(OnTaskExecuted);
			task.Execute();
		}
	}
	private void OnTaskExecuted(Task task)
	{
		// Completions that arrive after the aggregator has finished are ignored.
		if (!IsExecuting || IsExecuted) {
			return ;
		}
		_progress.NumTaskExecutedAtCurrPriority ++;
		_progress.NumTaskExecuted ++;
		// When the last task of a batch finishes, the next batch starts from inside this callback.
		// After the final batch the queue is empty, so that call does nothing and IsAllDone
		// triggers completion.
		if (_progress.IsCurrPriorityDone()) {
			ExecuteNextPriority();
		}
		if (_progress.IsAllDone()) {
			OnAllTasksExecuted();
		}
	}
	private void OnAllTasksExecuted()
	{
		if (!IsExecuting || IsExecuted) {
			return ;
		}
		// With zero tasks, 0 equals 0 here, so the empty case also reaches the user callback.
		if (!_progress.IsAllDone()) {
			return ;
		}
		// The state flips before the user callback runs, so the callback sees IsExecuted as true
		// and a re-entrant ExecuteAll returns at once.
		IsExecuting = false;
		IsExecuted = true;
		if (_cb == null) {
			return ;
		}
		// An exception from the user callback is logged instead of propagating into whichever task
		// called Done.
		try {
			_cb(_cbArgs);
		}
		catch (Exception e) {
			LogUtil.Error("Failed to invoke user callback: {0}", e.ToString());
		}
	}
	#endregion
	
	#region Sub Class
	private class TaskPriorityComparer : IComparer<int>
	{
	public TaskPriorityComparer()
		: base()
	{
	}
	public int Compare(int x, int y)
	{
		if (x < y) {
			return -1;
		}
		else if (x > y) {
			return 1;
		}
		else {
			return 0;
		}
	}
	}
	#endregion
}
}
