/*
 * Base for asynchronous requests a Unity coroutine can yield on: StartExecution runs the
 * subclass's OnExecutionStart, which must eventually call MarkAsFinished to end the wait and raise
 * OnFinished.
 */
using Facebook.Unity;
using UnityEngine;

namespace Swim.Social {
	public abstract class Ask : CustomYieldInstruction {
		public delegate void AskFinishedHandler(Ask AskFinished);
		private bool StartedExecution;
		private bool IsFinished;
		private static uint LastAskID = 0;
		public uint AskID { get; private set; }
		/// <summary>
		/// Waiting before StartExecution only logs an error; the wait still lasts until finished.
		/// </summary>
		public override bool keepWaiting { get { if(!StartedExecution) { Debug.LogError("Waiting for ask before Execution has been started! It will probably never finish..."); } return !IsFinished; } }
		protected abstract void OnExecutionStart();
		public event AskFinishedHandler OnFinished;
		public string Result_Label { get; protected set;}

		public Ask() { AskID = GenerateAskID(); }

		/// <summary>
		/// Pre-increment, so the first Ask gets ID 1; one counter serves all subclasses.
		/// </summary>
		private static uint GenerateAskID() { return ++LastAskID; }

		protected void MarkAsFinished() {
			IsFinished = true;
			if (OnFinished != null) { OnFinished(this); }
		}

		public Ask StartExecution() {
			StartedExecution = true;
			OnExecutionStart();
			return this;
		}
	}
}
