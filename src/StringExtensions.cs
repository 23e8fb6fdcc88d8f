/*
 * Replaces each key with its value in dictionary order, so a value that contains a later key is
 * replaced again.
 */
using UnityEngine;
using System.Collections.Generic;

public static class StringExtensions
{
	public static string ReplaceVarsWithDict(this string str, Dictionary<string, string> data)
	{
		foreach (var key in data.Keys) {
			str = str.Replace (key, data [key]);		
		}
		return str;
	}
}
