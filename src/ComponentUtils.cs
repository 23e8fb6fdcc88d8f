/*
 * Copies public readable and writable properties from one component to another of the same runtime
 * type, using reflection, and skips any names in ignoreItems. CreateAndCopyComponentValues first
 * adds a new component of the original's type to the given object, then copies into it.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

public static class ComponentUtils
{
	public static T CopyComponentValues<T>(this T original , T destination , List<string> ignoreItems = null) where T : Component
	{
		Type type = original.GetType();
		PropertyInfo[] pInfos = type.GetProperties();
		
		foreach (PropertyInfo pInfo in pInfos)
		{
			// Only properties declared by the exact runtime type are copied. Inherited ones, such
			// as Behaviour.enabled, and all fields are left alone.
			if(pInfo.DeclaringType == type)
			{
				if(ignoreItems != null && ignoreItems.IndexOf(pInfo.Name)>=0)
					continue;
				
				if(pInfo.CanWrite && pInfo.CanRead)
					pInfo.SetValue(destination, pInfo.GetValue(original, null), null);
			}   
		}
		
		return destination;
	}
	
	
	public static T CreateAndCopyComponentValues<T>(this T original, GameObject go, List<string> ignoreItems = null) where T : Component
	{
		Type type = original.GetType();
		
		var destination = go.AddComponent(type);
		
		return CopyComponentValues<T>(original,destination as T,ignoreItems);
	}	
	
}
