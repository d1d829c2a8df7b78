/*
 * A schedulable unit of work, executed with its id, a time and an opaque user object.
 */
namespace PelriTor.Framework.Scheduler {
	public interface ITask {
		void Execute(int id, long time, object pUser);
	}
}
