/*
 * Lets code on other threads hand work to the Unity main thread. SetMainThread records the calling
 * thread and creates the task list, so it must run before any enqueue. RunOnMainThread executes at
 * once on the main thread and queues otherwise, ScheduleTask always queues, and RunTasks, called
 * every frame by GameManager, drains the queue in FIFO order.
 */
using System.Collections.Generic;
using System;
using System.Threading;
using Velrolia.CodyCross.Service;

namespace Velrolia.CodyCross.Controller {
	public static class ThreadManager {

		private static Thread MainThread { get; set; }
		private static List<ThreadAction> Tasks { get; set; }
		private static readonly object TasksLock = new object ();


		public static void RunOnMainThread(string id, Action action) {
			if (IsMainThread ()) {
				AnalyticsService.CrashlyticsLog ("[ThreadManager] Running task '" + id + "' immediately on main thread.");
				action ();
			} else {
				lock (TasksLock) {
					Tasks.Add (new ThreadAction (action, id));
				}
			}
		}

		/// <summary>
		/// Queues even when called on the main thread, deferring the action to the next RunTasks.
		/// </summary>
		public static void ScheduleTask(string id, Action action) {
			lock (TasksLock) {
				Tasks.Add (new ThreadAction (action, id));
			}
		}

		// Run from Main Thread Only
		public static void RunTasks() {
			if (Tasks == null) {
				return;
			}
			// The lock is held only while taking one item and the action runs outside it, so a
			// task can queue further tasks, which run in the same drain.
			while (true) {
				ThreadAction action;
				lock (TasksLock) {
					if (Tasks.Count == 0) {
						break;
					}
					action = Tasks [0];
					Tasks.RemoveAt (0);
				}
				AnalyticsService.CrashlyticsLog ("[ThreadManager] Running task '" + action.Id + "' on main thread.");
				action.Action ();
			}
		}

		// Run from Main Thread Only
		public static void SetMainThread() {
			MainThread = Thread.CurrentThread;
			Tasks = new List<ThreadAction> ();
		}
			
		public static bool IsMainThread() {
			// Before SetMainThread, MainThread is null and this returns false.
			return Thread.CurrentThread.Equals (MainThread);
		}
	}

	public class ThreadAction {
		public Action Action { get; private set; }
		public string Id { get; private set; }

		public ThreadAction(Action action, string id) {
			Action = action;
			Id = id;
		}
	}
}
