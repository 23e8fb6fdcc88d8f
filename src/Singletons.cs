using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Persistent object that keeps shared services across scenes and forwards analytics hits, printing
/// to the log when tracking is off.
/// </summary>
public class Singletons : MonoBehaviour
{
    public IncompatiblePlatformsClient incompatibleClient;
    public IncompatiblePlatformsServer incompatibleServer;
    public TransferFile transfer;
    public NewWorldsAvaible newWorlds;
    public static int ScreenSleepTime;
    public SetupFiles setupFiles;
    public bool LoadMain;
    public delegate void OnLoadedCallback();
    public OnLoadedCallback onLoaded;
    public static Singletons singletons;
    public StoryModeData personalData;
    public List<SystemWindow> Windows = new List<SystemWindow>();
    public InviteToFriendsMgr InviteMgr;
    public GoogleAnalyticsV3 Analitycs;

    void Awake()
    {

    }

    void OnEnable ()
    {
        // Stored in a static so other code can restore the original sleep timeout after changing
        // it.
        ScreenSleepTime = Screen.sleepTimeout;
        // These keys are removed each time this object is enabled, so a redirect requested earlier
        // does not survive into a new start.
        PlayerPrefs.DeleteKey("ForceToCredits");
        PlayerPrefs.DeleteKey("ForceToEdit");
        PlayerPrefs.DeleteKey("ForceToShop");
        personalData = StoryModeData.Singleton;

		// Assigned before StartSession, which reads this static and does nothing while it is null.
		singletons = this;

        // Keeps this object alive when scenes load, so the static reference stays valid.
        DontDestroyOnLoad(gameObject);
        if (setupFiles != null)
            setupFiles.LoadAssets(OnComplete);

		//Activación
		StartCoroutine(Activate());
		StartSession ();
    }

    /// <summary>
    /// Session is closed before disposal because both need the analytics component still usable.
    /// </summary>
    void OnDestroy()
    {
		CloseSession ();
		DisposeAnalitycs ();
    }

    void OnApplicationQuit()
    {
        FacebookAPI fb = FindObjectOfType<FacebookAPI>();
        if (fb != null)
        {
            if (fb.logged)
            {
                // The server session is closed only for a logged-in user, using that user's data.
                CloudPHPServerMgr.CloseSession(this, fb.data.user, null);
            }
        }
    }

    /// <summary>
    /// Windows are switched on for one frame and then off again; the frame wait lets them run their
    /// enable logic before being hidden.
    /// </summary>
    IEnumerator Activate()
    {
		foreach (SystemWindow window in Windows) 
		{
			window.enabled = true;
		}
		yield return new WaitForEndOfFrame ();
		// Disabled after the frame too; InviteMgr must be assigned or this throws.
		InviteMgr.enabled = false;
		foreach (SystemWindow window in Windows) 
		{
			window.enabled = false;
		}
    }
    private void OnComplete()
    {
        if (onLoaded != null)
            onLoaded();
    }

	//////////////////GOOGLE ANALITICS////////////////
	/// <summary>
	/// Loguea la entrada a una vista del juego (menú, enemigo, jefe, fase, etc).
	/// Activa el tracking en GA
	/// </summary>
	public static void LogScreen(string title)
	{        
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogScreen (title);
			else
				Debug.Log("LogScreen:" + title);
		}
	}
	
	/// <summary>
	/// Loguea la entrada a una vista del juego con la construcción a partir del Builder (menú, enemigo, jefe, fase, etc).
	/// Activa el tracking en GA
	/// </summary>
	public static void LogScreen(AppViewHitBuilder builder)
	{
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogScreen (builder);
			else
				Debug.Log("Builder LogScreen:" + builder.GetScreenName());
		}
	}
	
	/// <summary>
	/// Evento dependiente del juego, por ejemplo para calcular el número de veces que se ha utilizado un arma,
	/// el nivel alcanzado por el usuario, etc.
	/// </summary>
	public static void LogEvent(string evtCategory, string eventAction, string eventLabel, long value = 1)
	{
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogEvent (evtCategory, eventAction, eventLabel, value);
			else
				Debug.Log("LogEvent:" + evtCategory + " " + eventAction + " " + eventLabel + " " + value);
		}
	}
	
	/// <summary>
	/// Evento dependiente del juego con la construcción a partir del Builder.
	/// </summary>     
	public static void LogEvent(EventHitBuilder builder)
	{        
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogEvent (builder);
			else
				Debug.Log("Builder LogEvent:" + builder.GetEventCategory() + " " + builder.GetEventAction()+ " " + builder.GetEventLabel()+ " " + builder.GetEventValue());
		}
	}

	/// <summary>
	/// Informe de errores. El parámetro isFatal indica si la excepción implica un error inmediato relacionado con la estabilidad de la 
	/// aplicación, como por ejemplo que se cuelgue el programa sin pedir permiso.
	/// </summary>
	public static void LogException(string exceptionDescription, bool isFatal)
	{        
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogException (exceptionDescription, isFatal);
			else
				Debug.Log("LogException:" + exceptionDescription + " " + isFatal);
		}
	}
	
	/// <summary>
	/// Informe de errores. El parámetro isFatal indica si la excepción implica un error inmediato relacionado con la estabilidad de la 
	/// aplicación, como por ejemplo que se cuelgue el programa sin pedir permiso.
	/// </summary>
	public static void LogException(ExceptionHitBuilder builder)
	{        
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogException (builder);
			else
				Debug.Log("Builder LogException:" + builder.GetExceptionDescription()+ " " + builder.IsFatal());
		}
	}
	
	/// <summary>
	/// Envio de tiempos relacionados con sistemas o procesos de la aplicación
	/// </summary>
	public static void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{        
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogTiming (timingCategory, timingInterval, timingName, timingLabel);
			else
				Debug.Log("LogTiming:" + timingCategory + " " + timingInterval +" "+ timingName +" "+ timingLabel);
		}
	}
	
	/// <summary>
	/// Envio de tiempos relacionados con sistemas o procesos de la aplicación
	/// </summary>
	public static void LogTiming(TimingHitBuilder builder)
	{    
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogTiming (builder);
			else
				Debug.Log("Builder LogTiming:" + builder.GetTimingCategory() + " " + builder.GetTimingInterval()  +" "+ builder.GetTimingName()  +" "+ builder.GetTimingLabel());
		}
	}
	
	/// <summary>
	/// Envio de eventos de redes sociales
	/// </summary>
	public static void LogSocial(string socialNetwork, string socialAction, string socialTarget)
	{      
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogSocial (socialNetwork, socialAction, socialTarget);
			else
				Debug.Log("LogTiming:" + socialNetwork + " " + socialAction +" "+ socialTarget);
		}
	}
	
	/// <summary>
	/// Envio de eventos de redes sociales
	/// </summary>
	public static void LogSocial(SocialHitBuilder builder)
	{        
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogSocial (builder);
			else
				Debug.Log("Builder LogTiming:" + builder.GetSocialNetwork() + " " + builder.GetSocialAction()  +" "+ builder.GetSocialTarget());
		}
	}
	
	/// <summary>
	/// Envio de datos sobre transacciones
	/// </summary>
	public static void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
	{      
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogTransaction (transID, affiliation, revenue, tax, shipping);
			else
				Debug.Log("LogTransaction:" + transID + " " + affiliation +" "+ revenue +" "+ tax +" "+ shipping);
		}
	}
	
	/// <summary>
	/// Envio de datos sobre transacciones
	/// </summary>
	public static void LogTransaction(TransactionHitBuilder builder)
	{        
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogTransaction (builder);
			else
				Debug.Log("Builder LogTransaction:" + builder.GetTransactionID() + " " + builder.GetAffiliation()  +" "+ builder.GetRevenue()  +" "+ builder.GetTax()  +" "+ builder.GetShipping());
		}
	}
	
	/// <summary>
	/// Envio de datos sobre cada transacción
	/// </summary>
	public static void LogItem(string transID, string name, string SKU, string category, double price, long quantity)
	{       
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogItem (transID, name, SKU, category, price, quantity);
			else
				Debug.Log("LogItem:" + transID + " " + name +" "+ SKU +" "+ category +" "+ price +" "+ quantity);
		}
	}
	
	/// <summary>
	/// Envio de datos sobre cada transacción
	/// </summary>
	public static void LogItem(ItemHitBuilder builder)
	{        
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.LogItem (builder);
			else
				Debug.Log("Builder LogItem:" + builder.GetTransactionID() + " " + builder.GetName()  +" "+ builder.GetSKU()  +" "+ builder.GetCategory()  +" "+ builder.GetPrice()  +" "+ builder.GetQuantity());
		}
	}
	
	/// <summary>
	/// Apertura de sesión de tracking. Realmente no hace falta hacerlo nunca salvo que
	/// queramos astreñernos al hacerlo.
	/// </summary>
	public static void StartSession()
	{       
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.StartSession ();
			else
				Debug.Log("StartSession");
		}
	}
	
	/// <summary>
	/// Cerrado de sesión de tracking. Realmente no hace falta hacerlo nunca salvo que
	/// queramos astreñernos al hacerlo.
	/// </summary>
	public static void CloseSession()
	{    
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.StopSession ();
			else
				Debug.Log("CloseSession");
		}
	}
	
	/// <summary>
	/// Limpieza.
	/// </summary>
	public static void DisposeAnalitycs()
	{    
		if (singletons != null && singletons.Analitycs != null) 
		{
			if (singletons.Analitycs.enabled)
				singletons.Analitycs.Dispose ();
			else
				Debug.Log("Dispose");
		}
	}
}
