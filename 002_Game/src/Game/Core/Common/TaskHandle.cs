/*
 * Gives a task's function a narrow view of its Task: the state and the aggregator's shared
 * counters, read live, plus Done, which forwards completion to the Task.
 */
namespace Game.Core.Common
{
public sealed class TaskHandle
{
	public TaskHandle(TaskAggregator.Task rawTask)
	{
		_rawTask = rawTask;
	}
	public TaskState State
	{
		get { return _rawTask.State; }
	}
	public int NumTaskToExecute
	{
		get { return _rawTask.AggregatorProgress.NumTaskToExecute; }
	}
	public int NumTaskExecuted
	{
		get { return _rawTask.AggregatorProgress.NumTaskExecuted; }
	}
	public float Progress
	{
		get { return _rawTask.AggregatorProgress.Progress; }
	}
	public void Done()
	{
		_rawTask.Done();
	}
	private TaskAggregator.Task _rawTask;
}
}
