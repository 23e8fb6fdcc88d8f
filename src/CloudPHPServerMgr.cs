/*
 * Talks to the game server's endpoints from Unity coroutines. Each public method builds an
 * enumerator, wraps it in a ManagedCoroutine, starts it on the given MonoBehaviour and returns the
 * wrapper. Every enumerator runs the same loop: send the request (a form post carrying the
 * encrypted user id, or a plain GET for the timestamp) and wait up to 10 seconds. A transport
 * error, an empty body or the literal body "Error" counts as a failed attempt, and the request is
 * retried after RetryingTime until MaxTries attempts are used. On success it reports recovery to
 * ServerFailWindow and then runs the result callback; onError runs only when the last attempt
 * fails. The static URL and retry fields are shared by every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.Networking;

public class CloudPHPServerMgr
{
	public delegate void OnExistUserDelegate(bool yes, object data);

	public delegate void OnGetTimeStamp(string timeStamp, object data);

	public delegate void OnCreateUser(bool created, object data);

	public delegate void OnConnectionError(string errorSMS, object data);

	public delegate void OnCheckMac(string MAC, object data);

	/// <summary>
	/// saveGameData and extra are the two decrypted lines of the server's reply, in that order.
	/// </summary>
	public delegate void OnGetSaveGameData(string saveGameData, string extra, object data);

	public delegate void OnWriteSaveGameData(bool wrote, object data);

	/// <summary>
	/// Each Score carries the decrypted user id and the parsed score from one id/score pair of the
	/// reply.
	/// </summary>
	public delegate void OnReadScoreData(List<Score> AllScores, object data);

	public delegate void OnWriteScoreData(bool wrote, object data);

	/// <summary>
	/// moreSessions is true only when the server's reply is exactly "2".
	/// </summary>
	public delegate void OnStartSession(bool moreSessions, object data);

	/// <summary>
	/// Each request URL is this base, a "/", then one of the endpoint file names below.
	/// </summary>
	public static string ServerURL = "http://game-server.example:8080";

	public static string CheckMackURL = "CheckMacSP.php";

	public static string StartSessionURL = "StartSessionSP.php";

	public static string GetTimeStampURL = "GetTimeStampSP.php";

	public static string CreateUserURL = "InsertSP.php";

	public static string WriteSaveGameDataURL = "WriteSavedGameDataSP.php";

	public static string GetSavedGameDataURL = "GetSavedGameDataSP.php";

	public static string ExistUserURL = "ExistUserSP.php";

	public static string CloseSessionURL = "CloseSession2SP.php";

	public static string ScoreReadURL = "GetScoreDataSP.php";

	public static string ScoreWriteURL = "WriteScoreDataSP.php";

	/// <summary>
	/// Seconds waited after a failed transport attempt. Attempts rejected after parsing a reply are
	/// retried at once, without this wait.
	/// </summary>
	public static float RetryingTime = 1f;

	/// <summary>
	/// Total attempts per call, not extra retries. With 2, a first failure sets currentTries to 1
	/// and loops, and a second failure sets it to 2, fires onError and ends the loop.
	/// </summary>
	public static int MaxTries = 2;

	/// <summary>
	/// Returns the running wrapper at once; the result arrives later through onCheckMac or onError
	/// on the MonoBehaviour's coroutine schedule.
	/// </summary>
	public static ManagedCoroutine CheckMac(MonoBehaviour mono, User user, OnCheckMac onCheckMac, OnConnectionError onError, object UserData)
	{
		IEnumerator enumerator = CheckMacEnumerator(user, onCheckMac, onError, UserData);
		ManagedCoroutine managedCoroutine = new ManagedCoroutine(enumerator);
		mono.StartCoroutine(managedCoroutine.Start());
		return managedCoroutine;
	}

	/// <summary>
	/// Posts only the encrypted id and hands the raw reply body to onCheckMac untouched. Any
	/// non-empty body other than "Error" counts as success.
	/// </summary>
	protected static IEnumerator CheckMacEnumerator(User user, OnCheckMac onCheckMac, OnConnectionError onError, object UserData)
	{
		int currentTries = 0;
		bool done = false;
		do
		{
			// Every form in this class carries the same six field names, and the ones a request
			// does not use are sent empty.
			WWWForm form = new WWWForm();
			form.AddField("FacebookId", EncryptionMgr.EncryptTripleDes(user.id.ToString()));
			form.AddField("MAC", string.Empty);
			form.AddField("Extra", string.Empty);
			form.AddField("SaveGame", string.Empty);
			form.AddField("UserName", string.Empty);
			form.AddField("score", string.Empty);
			UnityWebRequest www = UnityWebRequest.Post(ServerURL + "/" + CheckMackURL, form);
			www.timeout = 10;
			yield return www.Send();
			// All three conditions mark a failed attempt. A server that answers "Error" with a
			// normal status is therefore retried just like a dropped connection.
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.downloadHandler.text) || www.downloadHandler.text == "Error")
			{
				yield return new WaitForSeconds(RetryingTime);
				currentTries++;
			}
			else
			{
				// Recovery is reported as soon as the transport succeeds, before the callback sees
				// the reply.
				ServerFailWindow.Serverfail.OnRecoveredConexionWithServer();
				done = true;
			}
			// Both checks run in the same pass as the request. After a failure, onError fires only
			// on the pass where currentTries has reached MaxTries, so earlier failures stay
			// silent.
			if (done && onCheckMac != null)
			{
				string arg = www.downloadHandler.text;
				onCheckMac(arg, UserData);
			}
			if (!done && currentTries >= MaxTries && onError != null)
			{
				// The error callback gets the last reply body, which after a timeout may be empty,
				// not a message.
				onError(www.downloadHandler.text, UserData);
			}
			// Disposal comes after every read of downloadHandler.text, because the callbacks above
			// read it.
			www.Dispose();
		}
		while (!done && currentTries < MaxTries);
	}

	public static ManagedCoroutine CloseSession(MonoBehaviour mono, User user, object UserData)
	{
		IEnumerator enumerator = CloseSessionEnumerator(user, UserData);
		ManagedCoroutine managedCoroutine = new ManagedCoroutine(enumerator);
		mono.StartCoroutine(managedCoroutine.Start());
		return managedCoroutine;
	}

	/// <summary>
	/// Has no callbacks: the caller learns nothing about the outcome, and running out of attempts
	/// ends quietly. A successful reply is only logged.
	/// </summary>
	protected static IEnumerator CloseSessionEnumerator(User user, object UserData)
	{
		int currentTries = 0;
		bool done = false;
		do
		{
			WWWForm form = new WWWForm();
			form.AddField("FacebookId", EncryptionMgr.EncryptTripleDes(user.id.ToString()));
			// The device identifier from GetUniqueIdentifier is what goes into the "MAC" field,
			// not a network hardware address.
			string uniqueID = GetUniqueIdentifier();
			form.AddField("MAC", uniqueID);
			form.AddField("Extra", string.Empty);
			form.AddField("SaveGame", string.Empty);
			form.AddField("UserName", string.Empty);
			form.AddField("score", string.Empty);
			UnityEngine.Debug.Log("Close Session FacebookID:" + user.id + " MAC:" + uniqueID);
			UnityWebRequest www = UnityWebRequest.Post(ServerURL + "/" + CloseSessionURL, form);
			www.timeout = 10;
			yield return www.Send();
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.downloadHandler.text) || www.downloadHandler.text == "Error")
			{
				yield return new WaitForSeconds(RetryingTime);
				currentTries++;
			}
			else
			{
				ServerFailWindow.Serverfail.OnRecoveredConexionWithServer();
				UnityEngine.Debug.Log("Consulta:\n" + www.downloadHandler.text);
				done = true;
			}
			www.Dispose();
		}
		while (!done && currentTries < MaxTries);
	}

	public static ManagedCoroutine StartSession(MonoBehaviour mono, User user, OnStartSession OnStartSession, OnConnectionError onError, object UserData)
	{
		IEnumerator enumerator = StartSessionEnumerator(user, OnStartSession, onError, UserData);
		ManagedCoroutine managedCoroutine = new ManagedCoroutine(enumerator);
		mono.StartCoroutine(managedCoroutine.Start());
		return managedCoroutine;
	}

	/// <summary>
	/// Sends the same id and device identifier as CloseSession and reports through OnStartSession
	/// whether the server signalled more sessions.
	/// </summary>
	protected static IEnumerator StartSessionEnumerator(User user, OnStartSession OnStartSession, OnConnectionError onError, object UserData)
	{
		int currentTries = 0;
		bool done = false;
		do
		{
			WWWForm form = new WWWForm();
			form.AddField("FacebookId", EncryptionMgr.EncryptTripleDes(user.id.ToString()));
			string uniqueID = GetUniqueIdentifier();
			form.AddField("MAC", uniqueID);
			form.AddField("Extra", string.Empty);
			form.AddField("SaveGame", string.Empty);
			form.AddField("UserName", string.Empty);
			form.AddField("score", string.Empty);
			UnityEngine.Debug.Log("Start Session FacebookID:" + user.id + " MAC:" + uniqueID);
			UnityWebRequest www = UnityWebRequest.Post(ServerURL + "/" + StartSessionURL, form);
			www.timeout = 10;
			yield return www.Send();
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.downloadHandler.text) || www.downloadHandler.text == "Error")
			{
				yield return new WaitForSeconds(RetryingTime);
				currentTries++;
			}
			else
			{
				UnityEngine.Debug.Log("Consulta:" + www.downloadHandler.text);
				ServerFailWindow.Serverfail.OnRecoveredConexionWithServer();
				done = true;
			}
			if (done && OnStartSession != null)
			{
				// Any successful body other than "2", such as "1", yields false.
				OnStartSession(www.downloadHandler.text == "2", UserData);
			}
			if (!done && currentTries >= MaxTries && onError != null)
			{
				onError(www.downloadHandler.text, UserData);
			}
			www.Dispose();
		}
		while (!done && currentTries < MaxTries);
	}

	public static ManagedCoroutine GetServerTimeStamp(MonoBehaviour mono, User user, OnGetTimeStamp OnGetTime, OnConnectionError onError, object UserData)
	{
		IEnumerator enumerator = GetServerTimeStampEnumerator(user, OnGetTime, onError, UserData);
		ManagedCoroutine managedCoroutine = new ManagedCoroutine(enumerator);
		mono.StartCoroutine(managedCoroutine.Start());
		return managedCoroutine;
	}

	/// <summary>
	/// Uses a GET with no form, and passes the reply text unparsed to OnGetTime.
	/// </summary>
	protected static IEnumerator GetServerTimeStampEnumerator(User user, OnGetTimeStamp OnGetTime, OnConnectionError onError, object UserData)
	{
		int currentTries = 0;
		bool done = false;
		do
		{
			UnityWebRequest www = UnityWebRequest.Get(ServerURL + "/" + GetTimeStampURL);
			www.timeout = 10;
			yield return www.Send();
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.downloadHandler.text) || www.downloadHandler.text == "Error")
			{
				yield return new WaitForSeconds(RetryingTime);
				currentTries++;
			}
			else
			{
				ServerFailWindow.Serverfail.OnRecoveredConexionWithServer();
				done = true;
			}
			if (done && OnGetTime != null)
			{
				OnGetTime(www.downloadHandler.text, UserData);
			}
			if (!done && currentTries >= MaxTries && onError != null)
			{
				onError(www.downloadHandler.text, UserData);
			}
			www.Dispose();
		}
		while (!done && currentTries < MaxTries);
	}

	public static ManagedCoroutine ExistUser(MonoBehaviour mono, User user, OnExistUserDelegate OnFinish, OnConnectionError onError, object UserData)
	{
		IEnumerator enumerator = ExistUserEnumerator(user, OnFinish, onError, UserData);
		ManagedCoroutine managedCoroutine = new ManagedCoroutine(enumerator);
		mono.StartCoroutine(managedCoroutine.Start());
		return managedCoroutine;
	}

	protected static IEnumerator ExistUserEnumerator(User user, OnExistUserDelegate OnFinish, OnConnectionError onError, object UserData)
	{
		int currentTries = 0;
		bool done = false;
		do
		{
			WWWForm form = new WWWForm();
			form.AddField("FacebookId", EncryptionMgr.EncryptTripleDes(user.id.ToString()));
			form.AddField("MAC", string.Empty);
			form.AddField("Extra", string.Empty);
			form.AddField("SaveGame", string.Empty);
			form.AddField("UserName", string.Empty);
			form.AddField("score", string.Empty);
			UnityWebRequest www = UnityWebRequest.Post(ServerURL + "/" + ExistUserURL, form);
			www.timeout = 10;
			yield return www.Send();
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.downloadHandler.text) || www.downloadHandler.text == "Error")
			{
				yield return new WaitForSeconds(RetryingTime);
				currentTries++;
			}
			else
			{
				ServerFailWindow.Serverfail.OnRecoveredConexionWithServer();
				done = true;
			}
			if (done && OnFinish != null)
			{
				// The reply is expected to be the user id encrypted with the default key. If
				// decryption gives null, the user is reported as not existing, and the call is not
				// retried as it is in the write methods.
				string decryptedId = EncryptionMgr.DecrypthTripleDes(www.downloadHandler.text);
				if (decryptedId == null)
				{
					OnFinish(false, UserData);
				}
				else
				{
					// Existence means the decrypted reply equals the id that was sent; any other
					// id also gives false.
					OnFinish(decryptedId == user.id.ToString(), UserData);
				}
			}
			if (!done && currentTries >= MaxTries && onError != null)
			{
				onError(www.downloadHandler.text, UserData);
			}
			www.Dispose();
		}
		while (!done && currentTries < MaxTries);
	}

	public static ManagedCoroutine GetSaveGameData(MonoBehaviour mono, User user, OnGetSaveGameData OnGetSaveGameData, OnConnectionError onError, object UserData)
	{
		IEnumerator enumerator = GetSaveGameDataCoroutine(user, OnGetSaveGameData, onError, UserData);
		ManagedCoroutine managedCoroutine = new ManagedCoroutine(enumerator);
		mono.StartCoroutine(managedCoroutine.Start());
		return managedCoroutine;
	}

	/// <summary>
	/// Reads the saved game, which was written by WriteGameData or CreateUser with a key of
	/// EncryptionMgr.myKey plus the user's name. It only succeeds if user.name matches the name
	/// used when writing.
	/// </summary>
	protected static IEnumerator GetSaveGameDataCoroutine(User user, OnGetSaveGameData OnGetSaveGameData, OnConnectionError onError, object UserData)
	{
		int currentTries = 0;
		bool done = false;
		do
		{
			WWWForm form = new WWWForm();
			form.AddField("FacebookId", EncryptionMgr.EncryptTripleDes(user.id.ToString()));
			form.AddField("MAC", string.Empty);
			form.AddField("Extra", string.Empty);
			form.AddField("SaveGame", string.Empty);
			form.AddField("UserName", string.Empty);
			form.AddField("score", string.Empty);
			UnityWebRequest www = UnityWebRequest.Post(ServerURL + "/" + GetSavedGameDataURL, form);
			www.timeout = 10;
			yield return www.Send();
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.downloadHandler.text) || www.downloadHandler.text == "Error")
			{
				yield return new WaitForSeconds(RetryingTime);
				currentTries++;
			}
			else
			{
				ServerFailWindow.Serverfail.OnRecoveredConexionWithServer();
				done = true;
			}
			// When OnGetSaveGameData is null, the reply is not parsed at all and the first
			// transport success ends the loop.
			if (done && OnGetSaveGameData != null)
			{
				string[] lines = www.downloadHandler.text.Split('\n');
				// The reply must split into exactly two lines. For example, "A\nB" passes, but
				// "A\nB\n" splits into three parts (the last empty) and is rejected.
				if (lines.Length == 2)
				{
					string saveGameData = EncryptionMgr.DecrypthTripleDes(lines[0], EncryptionMgr.myKey + user.name);
					string extra = EncryptionMgr.DecrypthTripleDes(lines[1], EncryptionMgr.myKey + user.name);
					if (saveGameData == null || extra == null)
					{
						// A reply that fails to decrypt is treated as a failed attempt, and the
						// request is sent again immediately. Recovery has already been reported
						// for this pass.
						done = false;
						currentTries++;
					}
					else
					{
						OnGetSaveGameData(saveGameData, extra, UserData);
					}
				}
				else
				{
					done = false;
					currentTries++;
				}
			}
			// After a parse rejection on the final attempt, onError receives the full reply that
			// could not be used, not a transport error.
			if (!done && currentTries >= MaxTries && onError != null)
			{
				onError(www.downloadHandler.text, UserData);
			}
			www.Dispose();
		}
		while (!done && currentTries < MaxTries);
	}

	public static ManagedCoroutine ReadScoreData(MonoBehaviour mono, User user, OnReadScoreData ReadScoreData, OnConnectionError onError, object UserData)
	{
		IEnumerator enumerator = GetScoreDataCoroutine(user, ReadScoreData, onError, UserData);
		ManagedCoroutine managedCoroutine = new ManagedCoroutine(enumerator);
		mono.StartCoroutine(managedCoroutine.Start());
		return managedCoroutine;
	}

	/// <summary>
	/// Reads a list of scores from a reply made of alternating lines: an encrypted user id, then
	/// that user's score.
	/// </summary>
	protected static IEnumerator GetScoreDataCoroutine(User user, OnReadScoreData ReadScoreData, OnConnectionError onError, object UserData)
	{
		int currentTries = 0;
		bool done = false;
		do
		{
			WWWForm form = new WWWForm();
			form.AddField("FacebookId", EncryptionMgr.EncryptTripleDes(user.id.ToString()));
			form.AddField("MAC", string.Empty);
			form.AddField("Extra", string.Empty);
			form.AddField("SaveGame", string.Empty);
			form.AddField("UserName", string.Empty);
			form.AddField("score", string.Empty);
			UnityWebRequest www = UnityWebRequest.Post(ServerURL + "/" + ScoreReadURL, form);
			www.timeout = 10;
			yield return www.Send();
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.downloadHandler.text) || www.downloadHandler.text == "Error")
			{
				yield return new WaitForSeconds(RetryingTime);
				currentTries++;
			}
			else
			{
				ServerFailWindow.Serverfail.OnRecoveredConexionWithServer();
				done = true;
			}
			if (done && ReadScoreData != null)
			{
				// Only complete pairs are read. "a\n10\nb\n20" gives two scores, and "a\n10\n"
				// splits into three parts, so the trailing empty part is dropped and one score
				// results.
				string[] lines = www.downloadHandler.text.Split('\n');
				if (lines.Length >= 1)
				{
					// Only a capacity hint; the loop condition i + 1 < lines.Length is what
					// decides how many pairs are read.
					int scoreCount = lines.Length / 2;
					List<Score> scores = new List<Score>(scoreCount);
					for (int i = 0; i + 1 < lines.Length; i += 2)
					{
						Score score = new Score();
						score.user = new User();
						string encryptedId = lines[i];
						// Spaces, tabs and newlines are stripped from the encrypted id before
						// decrypting, so padded lines in the reply still decode.
						encryptedId = encryptedId.Replace(" ", string.Empty);
						encryptedId = encryptedId.Replace("\t", string.Empty);
						encryptedId = encryptedId.Replace("\n", string.Empty);
						Debug.Log(encryptedId);
						// Score users get only an id; the name stays at whatever a new User holds.
						score.user.id = EncryptionMgr.DecrypthTripleDes(encryptedId);
						score.score = int.Parse(lines[i + 1]);
						scores.Add(score);
					}
					// A reply with no complete pair, such as a single line, counts as a failed
					// attempt and is retried without waiting.
					if (scores.Count == 0)
					{
						done = false;
						currentTries++;
					}
					else
					{
						ReadScoreData(scores, UserData);
					}
				}
				else
				{
					done = false;
					currentTries++;
				}
			}
			if (!done && currentTries >= MaxTries && onError != null)
			{
				onError(www.downloadHandler.text, UserData);
			}
			www.Dispose();
		}
		while (!done && currentTries < MaxTries);
	}

	/// <summary>
	/// A null Extra is turned into an empty string before the coroutine starts, so the value
	/// encrypted and stored is an empty one. SavedGameData gets no such default.
	/// </summary>
	public static ManagedCoroutine WriteGameData(MonoBehaviour mono, User user, string SavedGameData, string Extra, OnWriteSaveGameData OnWriteData, OnConnectionError onError, object UserData)
	{
		if (Extra == null)
		{
			Extra = string.Empty;
		}
		IEnumerator enumerator = WriteGameDataCoroutine(user, SavedGameData, Extra, OnWriteData, onError, UserData);
		ManagedCoroutine managedCoroutine = new ManagedCoroutine(enumerator);
		mono.StartCoroutine(managedCoroutine.Start());
		return managedCoroutine;
	}

	protected static IEnumerator WriteGameDataCoroutine(User user, string SavedGameData, string Extra, OnWriteSaveGameData OnWriteGameData, OnConnectionError onError, object UserData)
	{
		int currentTries = 0;
		bool done = false;
		do
		{
			WWWForm form = new WWWForm();
			form.AddField("FacebookId", EncryptionMgr.EncryptTripleDes(user.id.ToString()));
			// Save data and extra use the per-user key (myKey plus the user's name), while the id
			// uses the default key. GetSaveGameData must decrypt with the same pairing.
			form.AddField("SaveGame", EncryptionMgr.EncryptTripleDes(SavedGameData, EncryptionMgr.myKey + user.name));
			form.AddField("Extra", EncryptionMgr.EncryptTripleDes(Extra, EncryptionMgr.myKey + user.name));
			form.AddField("MAC", string.Empty);
			form.AddField("UserName", string.Empty);
			form.AddField("score", string.Empty);
			UnityWebRequest www = UnityWebRequest.Post(ServerURL + "/" + WriteSaveGameDataURL, form);
			www.timeout = 10;
			yield return www.Send();
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.downloadHandler.text) || www.downloadHandler.text == "Error")
			{
				yield return new WaitForSeconds(RetryingTime);
				currentTries++;
			}
			else
			{
				ServerFailWindow.Serverfail.OnRecoveredConexionWithServer();
				done = true;
			}
			// With no OnWriteGameData callback, any non-error reply ends the loop without checking
			// the echoed id.
			if (done && OnWriteGameData != null)
			{
				// The write is confirmed by the server echoing the encrypted user id. A reply that
				// does not decrypt counts as a failed attempt, and one that decrypts to a
				// different id reports false.
				string decryptedId = EncryptionMgr.DecrypthTripleDes(www.downloadHandler.text);
				if (decryptedId == null)
				{
					done = false;
					currentTries++;
				}
				else
				{
					OnWriteGameData(decryptedId == user.id.ToString(), UserData);
				}
			}
			if (!done && currentTries >= MaxTries && onError != null)
			{
				onError(www.downloadHandler.text, UserData);
			}
			www.Dispose();
		}
		while (!done && currentTries < MaxTries);
	}

	/// <summary>
	/// All callbacks and the user data are optional, so a caller can send a score without waiting
	/// for the outcome.
	/// </summary>
	public static ManagedCoroutine WriteScoreData(MonoBehaviour mono, User user, int score, OnWriteScoreData OnWriteScore = null, OnConnectionError onError = null, object UserData = null)
	{
		IEnumerator enumerator = WriteScoreDataCoroutine(user, score, OnWriteScore, onError, UserData);
		ManagedCoroutine managedCoroutine = new ManagedCoroutine(enumerator);
		mono.StartCoroutine(managedCoroutine.Start());
		return managedCoroutine;
	}

	/// <summary>
	/// Sends the score as plain decimal text, not encrypted, and then checks the echoed id in the
	/// same way as WriteGameDataCoroutine.
	/// </summary>
	protected static IEnumerator WriteScoreDataCoroutine(User user, int score, OnWriteScoreData OnWriteScore, OnConnectionError onError, object UserData)
	{
		int currentTries = 0;
		bool done = false;
		do
		{
			WWWForm form = new WWWForm();
			form.AddField("FacebookId", EncryptionMgr.EncryptTripleDes(user.id.ToString()));
			form.AddField("SaveGame", string.Empty);
			form.AddField("Extra", string.Empty);
			form.AddField("MAC", string.Empty);
			form.AddField("UserName", string.Empty);
			form.AddField("score", score.ToString());
			UnityWebRequest www = UnityWebRequest.Post(ServerURL + "/" + ScoreWriteURL, form);
			www.timeout = 10;
			yield return www.Send();
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.downloadHandler.text) || www.downloadHandler.text == "Error")
			{
				yield return new WaitForSeconds(RetryingTime);
				currentTries++;
			}
			else
			{
				ServerFailWindow.Serverfail.OnRecoveredConexionWithServer();
				done = true;
			}
			if (done && OnWriteScore != null)
			{
				string decryptedId = EncryptionMgr.DecrypthTripleDes(www.downloadHandler.text);
				if (decryptedId == null)
				{
					done = false;
					currentTries++;
				}
				else
				{
					OnWriteScore(decryptedId == user.id.ToString(), UserData);
				}
			}
			if (!done && currentTries >= MaxTries && onError != null)
			{
				onError(www.downloadHandler.text, UserData);
			}
			www.Dispose();
		}
		while (!done && currentTries < MaxTries);
	}

	public static ManagedCoroutine CreateUser(MonoBehaviour mono, User user, string SavedGameData, string Extra, OnCreateUser OnCreateUser, OnConnectionError onError, object UserData)
	{
		if (Extra == null)
		{
			Extra = string.Empty;
		}
		IEnumerator enumerator = CreateUserCoroutine(user, SavedGameData, Extra, OnCreateUser, onError, UserData);
		ManagedCoroutine managedCoroutine = new ManagedCoroutine(enumerator);
		mono.StartCoroutine(managedCoroutine.Start());
		return managedCoroutine;
	}

	/// <summary>
	/// Creates the server record in one post, carrying the id and name (default key) and the
	/// initial save data and extra (per-user key). Success is confirmed by the echoed id in the
	/// same way as the write methods.
	/// </summary>
	protected static IEnumerator CreateUserCoroutine(User user, string SavedGameData, string extra, OnCreateUser OnCreateUser, OnConnectionError onError, object UserData)
	{
		int currentTries = 0;
		bool done = false;
		do
		{
			WWWForm insertform = new WWWForm();
			insertform.AddField("FacebookId", EncryptionMgr.EncryptTripleDes(user.id.ToString()));
			// The user name is encrypted with the default key, unlike the save data below, which
			// is keyed on that same name.
			insertform.AddField("UserName", EncryptionMgr.EncryptTripleDes(user.name));
			insertform.AddField("SaveGame", EncryptionMgr.EncryptTripleDes(SavedGameData, EncryptionMgr.myKey + user.name));
			insertform.AddField("Extra", EncryptionMgr.EncryptTripleDes(extra, EncryptionMgr.myKey + user.name));
			insertform.AddField("score", string.Empty);
			insertform.AddField("MAC", string.Empty);
			UnityWebRequest www = UnityWebRequest.Post(ServerURL + "/" + CreateUserURL, insertform);
			www.timeout = 10;
			yield return www.Send();
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.downloadHandler.text) || www.downloadHandler.text == "Error")
			{
				yield return new WaitForSeconds(RetryingTime);
				currentTries++;
			}
			else
			{
				ServerFailWindow.Serverfail.OnRecoveredConexionWithServer();
				done = true;
			}
			if (done && OnCreateUser != null)
			{
				string decryptedId = EncryptionMgr.DecrypthTripleDes(www.downloadHandler.text);
				if (decryptedId == null)
				{
					done = false;
					currentTries++;
				}
				else
				{
					OnCreateUser(decryptedId == user.id.ToString(), UserData);
				}
			}
			if (!done && currentTries >= MaxTries && onError != null)
			{
				onError(www.downloadHandler.text, UserData);
			}
			www.Dispose();
		}
		while (!done && currentTries < MaxTries);
	}

	/// <summary>
	/// Returns the physical address string of the first interface that is up and has a non-empty
	/// address, in the order GetAllNetworkInterfaces lists them. Returns null when there is none.
	/// </summary>
	public static string GetMAC()
	{
		string text = string.Empty;
		NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
		foreach (NetworkInterface networkInterface in allNetworkInterfaces)
		{
			if (networkInterface.OperationalStatus == OperationalStatus.Up)
			{
				PhysicalAddress physicalAddress = networkInterface.GetPhysicalAddress();
				if (physicalAddress.ToString() != string.Empty)
				{
					text = physicalAddress.ToString();
					return text;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns Unity's SystemInfo.deviceUniqueIdentifier. The session calls send this value in the
	/// "MAC" form field.
	/// </summary>
	public static string GetUniqueIdentifier()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
