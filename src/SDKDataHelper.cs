/*
 * Converts fields of the delimiter-split strings returned by native code into typed values,
 * returning an empty string, 0 or false instead of throwing when a field is missing or unparsable.
 * The GetChild* methods read by index from a string array and the object-based methods read from a
 * boxed value. Each numeric and flag parser goes through its family's string getter, so both
 * families handle a missing value the same way. GetProductDataListByRaw splits a comma-joined
 * product list and hands each entry to ProductData, which does its own '|' split.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class SDKDataHelper {

	public static string GetChildString(string[] raws, int index) {
		// A null array or an index at or past the end gives an empty string, which every parser
		// below then turns into its default.
		if (raws != null && index < raws.Length) {
			return raws [index];
		}
		return string.Empty;
	}

	public static int GetChildInt(string[] raws ,int index) {
		int iResult = 0;
		// TryParse sets the out value to 0 on failure, so "abc" and "" both give 0. The parse uses
		// the current culture.
		int.TryParse(SDKDataHelper.GetChildString(raws, index), out iResult) ;
		return iResult;
	}

	public static double GetChildDouble(string[] raws ,int index) {

		double iResult = 0;
		// Invariant culture with AllowThousands means "1,299.50" parses as 1299.5 on every device
		// locale.
		double.TryParse(SDKDataHelper.GetChildString(raws, index), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out iResult) ;
		return iResult;
	}

	public static float GetChildFloat(string[] raws ,int index) {

		float iResult = 0f;
		float.TryParse(SDKDataHelper.GetChildString(raws, index), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out iResult) ;
		return iResult;
	}

	public static bool GetChildBool(string[] raws, int index) {
		string strResult = SDKDataHelper.GetChildString(raws, index).ToLower();
		// Case-insensitive only for "true", so "TRUE" and "1" give true, while "yes" or "" give
		// false.
		if (strResult == "1" || strResult == "true") {
			return true;
		} else {
			return false;
		}
	}

	public static string GetString(object obj)
	{
		if(obj == null)
		{
			return string.Empty;
		}
		return obj.ToString();
	}

	public static int GetInt(object obj)
	{
		int iResult = 0;
		int.TryParse(SDKDataHelper.GetString (obj), out iResult);
		return iResult;
	}

	public static double GetDouble(object obj)
	{
		double iResult = 0;
		double.TryParse(SDKDataHelper.GetString (obj), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out iResult);
		return iResult;
	}

	public static float GetFloat(object obj)
	{
		float iResult = 00;
		float.TryParse(SDKDataHelper.GetString (obj), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out iResult);
		return iResult;
	}

	public static bool GetBool(object obj)
	{
		string strResult = SDKDataHelper.GetString (obj).ToLower();
		if (strResult == "1" || strResult == "true") {
			return true;
		} else {
			return false;
		}
	}

	public static List<ProductData> GetProductDataListByRaw(string raw) {
		List<ProductData> productDatas = null;
		char spliter = ',';
		string[] rawArr = raw.Split (spliter);
		int num = rawArr.Length;
		// string.Split always returns at least one element, so for a non-null raw this branch
		// always runs and the method returns a list rather than null.
		if (num > 0) {
			productDatas = new List<ProductData> ();

			for (int i = 0; i < num; i++) {
				string proData = rawArr[i];
				// Empty entries, such as the one left by a trailing comma, are skipped. Each
				// remaining entry needs at least 8 '|' fields, or ProductData leaves its fields
				// unset.
				if (string.IsNullOrEmpty (proData) == false) {
					ProductData pData = new ProductData (proData);
					productDatas.Add (pData);
				}
			}
		}
		return productDatas;
	}

}
