/*
 * Declares start, stop, pause and unpause controls with running and paused status queries.
 */
namespace System {
	interface ITaskController {
		void pause();
		void unpause();
		void start();
		void stop();
		bool isRunning();
		bool isPaused();
	}
}
