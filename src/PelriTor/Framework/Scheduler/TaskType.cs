/*
 * Ways a scheduled task is timed: by time, by frame or by render.
 */
namespace PelriTor.Framework.Scheduler {
	public enum TaskType {
		TASK_TIME,
		TASK_FRAME,
		TASK_RENDER
	}
}
