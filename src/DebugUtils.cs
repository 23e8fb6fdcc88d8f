/*
 * Wraps Unity's Debug API for scene-view lines and console logging. The axis overloads all funnel
 * into two core methods that draw six segments around a point, and they run in every build. The
 * log, line, ray and assert wrappers carry the DEBUG_LOG conditional, so the compiler drops calls
 * to them, arguments included, wherever the calling code does not define that symbol.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Unity debug print methodまとめ.
/// プリプロセッサ「DEBUG_LOG」設定時に有効.
/// </summary>
public static class DebugUtils {
	#region DrawAxis

	/// <summary>
	/// 座標軸をデバッグ表示.
	/// </summary>
	/// <param name="scale">スケール値.</param>
	/// <param name="position">座標.</param>
	/// <param name="colorA">X軸の色.</param>
	/// <param name="colorB">Z軸の色.</param>
	/// <param name="colorC">Y軸の色.</param>
	/// <param name="time">消えるまでの秒数.</param>
	public static void DrawAxis (float scale, Vector3 position, Color colorA, Color colorB, Color colorC, float time) {
		// Each axis gets two opposite segments, spanning 2×scale in total; with scale 1 at the
		// origin the X lines run from (-1,0,0) to (1,0,0).
		Debug.DrawLine (position, position + Vector3.right * scale, colorA, time);
		Debug.DrawLine (position, position - Vector3.right * scale, colorA, time);
		Debug.DrawLine (position, position + Vector3.forward * scale, colorB, time);
		Debug.DrawLine (position, position - Vector3.forward * scale, colorB, time);
		Debug.DrawLine (position, position + Vector3.up * scale, colorC, time);
		Debug.DrawLine (position, position - Vector3.up * scale, colorC, time);
	}
	public static void DrawAxis (float scale, Vector3 position, Color colorA, Color colorB, Color colorC) {
		// A duration of zero makes Unity show the lines for one frame only, so this must be called
		// every frame to stay visible.
		DrawAxis (scale, position, colorA, colorB, colorC, 0f);
	}

	/// <summary>
	/// ゲームオブジェクトの向き付き座標軸をデバッグ表示.
	/// </summary>
	/// <param name="scale">スケール値.</param>
	/// <param name="obj">ゲームオブジェクト.</param>
	/// <param name="colorA">X軸の色.</param>
	/// <param name="colorB">Z軸の色.</param>
	/// <param name="colorC">Y軸の色.</param>
	/// <param name="time">消えるまでの秒数.</param>
	public static void DrawAxisInGameObject (float scale, GameObject obj, Color colorA, Color colorB, Color colorC, float time) {
		// Uses the transform's own axes, so the cross rotates with the object instead of staying
		// aligned to world axes; obj must be non-null.
		Vector3 objPos = obj.transform.position;
		Vector3 objRight = obj.transform.right;
		Vector3 objForward = obj.transform.forward;
		Vector3 objUp = obj.transform.up;
		Debug.DrawLine (objPos, objPos + objRight * scale, colorA, time);
		Debug.DrawLine (objPos, objPos - objRight * scale, colorA, time);
		Debug.DrawLine (objPos, objPos + objForward * scale, colorB, time);
		Debug.DrawLine (objPos, objPos - objForward * scale, colorB, time);
		Debug.DrawLine (objPos, objPos + objUp * scale, colorC, time);
		Debug.DrawLine (objPos, objPos - objUp * scale, colorC, time);
	}
	public static void DrawAxisInGameObject (float scale, GameObject obj, Color colorA, Color colorB, Color colorC) {
		DrawAxisInGameObject (scale, obj, colorA, colorB, colorC, 0f);
	}
	public static void DrawAxisInGameObject (float scale, GameObject obj) {
		// Defaults are red for X, yellow for Z and blue for Y, shown for one frame.
		DrawAxisInGameObject (scale, obj, Color.red, Color.yellow, Color.blue, 0f);
	}

	public static void DrawAxis (float scale, Vector3 position) {
		DrawAxis (scale, position, Color.red, Color.yellow, Color.blue, 0f);
	}

	public static void DrawAxis (float scale, Vector3 position, float time) {
		DrawAxis (scale, position, Color.red, Color.yellow, Color.blue, time);
	}

	#endregion

	#region Debug Methods

	/// <summary>
	/// Not conditional, so it can still be read at runtime in any build.
	/// </summary>
	public static bool isDebugBuild {
		get { 
			return Debug.isDebugBuild;
		}
	}

	/// <summary>
	/// When DEBUG_LOG is undefined the whole call disappears, so side effects inside the message
	/// expression do not run either.
	/// </summary>
	[Conditional ("DEBUG_LOG")]
	public static void Log (object message) {
		Debug.Log (message);
	}

	[Conditional ("DEBUG_LOG")]
	public static void Log (object message, UnityEngine.Object context) {
		Debug.Log (message, context);
	}

	[Conditional ("DEBUG_LOG")]
	public static void LogError (object message) {
		Debug.LogError (message);
	}

	[Conditional ("DEBUG_LOG")]
	public static void LogError (object message, UnityEngine.Object context) {
		Debug.LogError (message, context);
	}

	[Conditional ("DEBUG_LOG")]
	public static void LogWarning (object message) {
		// The message is converted with ToString first, so it must be non-null.
		Debug.LogWarning (message.ToString ());
	}

	[Conditional ("DEBUG_LOG")]
	public static void LogWarning (object message, UnityEngine.Object context) {
		Debug.LogWarning (message.ToString (), context);
	}

	[Conditional ("DEBUG_LOG")]
	public static void DrawLine (Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) {
		Debug.DrawLine (start, end, color, duration, depthTest);
	}

	[Conditional ("DEBUG_LOG")]
	public static void DrawRay (Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) {
		Debug.DrawRay (start, dir, color, duration, depthTest);
	}

	[Conditional ("DEBUG_LOG")]
	public static void Assert (bool condition) {
		if ( condition == false ) {
			// Failure throws a bare Exception without a message; without DEBUG_LOG the condition
			// is never evaluated.
			throw new Exception ();
		}
	}
	#endregion
}
