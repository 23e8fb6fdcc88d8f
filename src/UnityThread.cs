/*
 * Wraps a background thread driven by three callbacks: start once, repeat update until it returns
 * true, then finish, sleeping SleepTime milliseconds between updates. SetupThread must run before
 * Begin, since Begin does nothing without a thread. The worker sets finished, and the next
 * main-thread Update destroys the component.
 */
using UnityEngine;
using System.Threading;

public class UnityThread : MonoBehaviour
{
		public delegate bool ThreadWork (UnityThread thread, object obj);
		public Thread thread;
		public string ThreadDescription = string.Empty;
		public object data;
		public ThreadWork OnStartThread;
		public ThreadWork OnUpdateThread;
		public ThreadWork OnFinishThread;
		public int SleepTime = 1;
		public bool finished;

		void OnDestroy ()
		{
				Finish ();
		}

		protected virtual void Awake ()
		{
				finished = false;
		}
	
		/// <summary>
		/// Static, so it is shared by every instance: Pause on one halts every worker's update
		/// loop, and Resume reopens it for all of them.
		/// </summary>
		static ManualResetEvent PauseEvent = new ManualResetEvent (true);

		protected virtual void Update ()
		{
				if (finished)
						Destroy (this);
		}

		public void SetupThread (ThreadWork OnStart,
										ThreadWork OnUpdate,
										ThreadWork OnFinish,
										object ThreadData,
										int sleepTime)
		{
				OnStartThread = OnStart;
				OnUpdateThread = OnUpdate;
				OnFinishThread = OnFinish;
				data = ThreadData;
				SleepTime = sleepTime;
				if (thread == null) {
						// The thread is built only once; later SetupThread calls just replace the
						// callbacks, which the lambda reads through the fields.
						thread = new Thread (() => {
								if (OnStartThread != null)
										OnStartThread (this, data);
								bool done = false;
								// A null update callback skips the loop and goes straight to
								// finishing.
								while (done == false && OnUpdateThread != null) {
										PauseEvent.WaitOne ();
										done = OnUpdateThread (this, data);
										Thread.Sleep (SleepTime);
								}
								if (OnFinishThread != null)
										OnFinishThread (this, data);

								finished = true;
						});
				}
		}

		public void Begin ()
		{
				if (thread != null) {
						thread.IsBackground = true;
						thread.Start ();
				}
		}

		public void Finish ()
		{
				if (thread != null) {
						// Thread.Abort stops the worker wherever it is, so the finish callback may
						// never run.
						thread.Abort ();
				}
				Destroy (this);
		}

		public void Pause ()
		{
				if (thread != null) {
						PauseEvent.Reset ();
				}
		}

		public void Resume ()
		{
				if (thread != null) {
						PauseEvent.Reset ();
						PauseEvent.Set ();
				}
		}
}
