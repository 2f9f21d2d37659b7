/*
 * Collects exceptions and forwards them to AdSDK.SendCrash. The first instance hooks the AppDomain
 * unhandled-exception event and Unity's log callback, which both feed two static queues. A
 * coroutine empties the queues every half second as message and stack-trace pairs, and later
 * instances destroy their GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrashReporter : MonoBehaviour {
    static Queue<string> logEntries = new Queue<string>();
    static Queue<string> stackTraces = new Queue<string>();
    private static CrashReporter instance;

    void Awake() {
		if (instance == null) {
			instance = this;
			AwakeOnce();
			StartCoroutine(Executer());
			DontDestroyOnLoad(this);
		} else if (instance != this) {
			Destroy(gameObject);
		}
	}
	
	void AwakeOnce() {
		RegisterExceptionHandlers();
	}

	static void RegisterExceptionHandlers() {
		AppDomain.CurrentDomain.UnhandledException += HandleException;
		Application.logMessageReceived += HandleLog;
	}

	static void HandleException(object sender, UnhandledExceptionEventArgs eArgs) {
		Exception e = (Exception)eArgs.ExceptionObject;
		// Missing-directory errors are only logged, at Log level, so they never reach the queues.
		if(e.GetBaseException() is System.IO.DirectoryNotFoundException) {
			Debug.Log(e.Message.ToString() + "\n" + e.StackTrace.ToString());
        } else {
			HandleLog(e.Message.ToString(), e.StackTrace.ToString(), LogType.Exception);			
		}
	}

	/// <summary>
	/// Only Exception entries are queued. Other log types, including SendCrash's own Debug.Log, are
	/// ignored, so forwarding never feeds itself.
	/// </summary>
	static void HandleLog(string message, string stackTraceString, LogType type) {
		if (type == LogType.Exception) {
			logEntries.Enqueue(type.ToString()+":"+message);
			stackTraces.Enqueue(stackTraceString);
		}
	}
	
	IEnumerator Executer() {
		while(true) {
			yield return new WaitForSeconds(0.5f);
			// Messages and traces are always enqueued together, so dequeuing one of each keeps
			// every pair matched.
			while (logEntries.Count > 0 && stackTraces.Count > 0) {
                AdSDK.SendCrash(logEntries.Dequeue(), stackTraces.Dequeue());
			}
		}
	}


}
