/*
 * Runs UnityThread workers with at most MaxThreads started at a time. AddThread stores each
 * thread's own finish callback beside it and, while a slot is free, swaps in the manager's
 * OnFinishThread and starts it. On finishing, the stored callback runs, the entry is dropped and
 * the next waiting thread is started. threadLock guards the lists because finish calls arrive from
 * worker threads.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThreadManager : MonoBehaviour
{
		public List<UnityThread> threads = new List<UnityThread> ();
		public List<UnityThread.ThreadWork> FinishCallbacks = new List<UnityThread.ThreadWork>();
		public int MaxThreads = 2;
		int currentWorkingThreads = 0;
		readonly object threadLock = new object ();

		public void AddThread (UnityThread thread)
		{
				lock (threadLock) {
						threads.Add (thread);
						FinishCallbacks.Add (thread.OnFinishThread);
						if (currentWorkingThreads < MaxThreads) {
								thread.OnFinishThread = OnFinishThread;
								currentWorkingThreads++;
								thread.Begin ();
						}
				}
		}

		public bool OnFinishThread (UnityThread thread, object obj)
		{
				lock (threadLock) {
						int indexOf = threads.IndexOf (thread);
						if (FinishCallbacks [indexOf] != null) {
								FinishCallbacks [indexOf] (thread, obj);
						}
						threads.RemoveAt (indexOf);
						threads.TrimExcess ();

						FinishCallbacks.RemoveAt (indexOf);
						FinishCallbacks.TrimExcess ();

						currentWorkingThreads--;
						// The first currentWorkingThreads entries are taken as running, so the
						// entry at that index is the next one to start.
						if (currentWorkingThreads < MaxThreads && threads.Count > currentWorkingThreads) {
								UnityThread ut = threads [currentWorkingThreads];
								ut.OnFinishThread = OnFinishThread;
								currentWorkingThreads++;
								ut.Begin ();
						}
				}
				return true;
		}

		void Update ()
		{
		
		}
}
