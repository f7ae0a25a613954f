using System.Collections.Generic;

/// <summary>
/// Base for comma-separated results from the native side. Field 0 is the status code.
/// </summary>
public class SDKResult {

	//android and unity3d use ','
	protected char spliter = ',';

	// result code 
	public int code = 0;
	public CodeType codeType;
	public bool isSuccess = false;

	// 3rd party
	/// <summary>
	/// The raw string.
	/// </summary>
	protected string rawString;
	protected string[] rawArr;
	protected Dictionary<string, object> rawData;

	/// <summary>
	/// Initializes a new instance of the <see cref="SDKResult"/> class.
	/// </summary>
	/// <param name="raw">Raw.</param>
	public SDKResult(string raw) {
		this.rawString = raw;
		// OnParseData is virtual and is called from the constructor. Overrides run before derived
		// constructors, and a null raw throws at Split.
		this.OnParseData ();
		return ;
	}

	/// <summary>
	/// Parse the raw string to Dictionary
	/// </summary>
	protected virtual void OnParseData() {

		this.rawArr = this.rawString.Split (this.spliter);

		// android 0-5
		// 3rd some msg in messag 6-9
		this.code = this.GetInt (0);
		// A non-numeric code parses to 0 and is cast directly to CodeType. isSuccess depends on
		// whether 0 maps to Success.
		this.codeType = (CodeType)this.code;
		this.isSuccess = false;

		if (this.codeType == CodeType.Success) {
			this.isSuccess = true;
		}
	}
	protected virtual string GetString(int index) {
		return SDKDataHelper.GetChildString(this.rawArr, index);
	}

	protected virtual int GetInt(int index) {
		return SDKDataHelper.GetChildInt(this.rawArr, index);
	}
	protected virtual double GetDouble(int index) {
		return SDKDataHelper.GetChildDouble(this.rawArr, index);
	}

	protected virtual float GetFloat(int index) {
		return SDKDataHelper.GetChildFloat(this.rawArr, index);
	}

	protected virtual bool GetBool(int index) {
		return SDKDataHelper.GetChildBool(this.rawArr, index);
	}

	protected virtual string GetDataString(string key) {
		// rawData is never assigned here, so this returns an empty string unless a subclass fills
		// it.
		if (this.rawData != null && this.rawData.ContainsKey(key)) {
			return this.rawData[key].ToString();
		}
		return string.Empty;
	}
}
