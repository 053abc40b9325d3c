// A stand-in for the Unity engine, not the engine: coroutines and the clock. It does the host's
// part too: Host.RunFrame() runs one frame, stepping the clock by a fixed delta and resuming each
// coroutine whose wait is over.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine {
	public sealed class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// A running routine. It runs to its first yield when started; after that it waits one frame on
	/// null, the given game time on WaitForSeconds, and the end of a yielded Coroutine.
	/// </summary>
	public sealed class Coroutine {
		static readonly List<Coroutine> running = new List<Coroutine>();

		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		object wait;
		float resumeAt;
		int steppedFrame = -1;
		bool done;

		Coroutine (MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner;
			this.routine = routine;
		}

		internal static Coroutine Start (MonoBehaviour owner, IEnumerator routine) {
			Coroutine c = new Coroutine(owner, routine);
			running.Add(c);
			c.Step();
			return c;
		}

		internal static void StopAll (GameObject go, MonoBehaviour only = null) {
			foreach (Coroutine c in running.ToArray())
				if (c.owner.gameObject == go && (only == null || c.owner == only)) c.Finish();
		}

		bool Ready {
			get {
				if (wait is WaitForSeconds) return Time.time >= resumeAt - 1e-4f;
				if (wait is Coroutine) return ((Coroutine)wait).done;
				return true;
			}
		}

		void Step () {
			steppedFrame = Time.frameCount;
			if (!routine.MoveNext()) {
				Finish();
				return;
			}
			wait = routine.Current;
			if (wait is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
		}

		void Finish () {
			if (done) return;
			done = true;
			running.Remove(this);
			foreach (Coroutine c in running.ToArray())
				if (c.wait == this && !c.done) c.Step();
		}

		internal static void RunFrame () {
			foreach (Coroutine c in running.ToArray())
				if (!c.done && c.steppedFrame < Time.frameCount && c.Ready) c.Step();
		}
	}

	public static class Time {
		static readonly Stopwatch clock = Stopwatch.StartNew();
		internal static int frames;

		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		public static float time { get { return (float)(frames * (double)Host.frameDelta); } }
		public static int frameCount { get { return frames; } }
	}

	/// <summary>Host: the engine's frame loop, which the program or a test drives.</summary>
	public static class Host {
		public const float frameDelta = 0.02f;

		/// <summary>Advances the clock by one frame and resumes the coroutines that are due.</summary>
		public static void RunFrame () {
			Time.frames++;
			Coroutine.RunFrame();
		}
	}
}
