/*
 * Wraps one product id and converts it to and from a JSON object whose only key is "product_id".
 */
using System.Collections.Generic;
using static Yodo1JSON;
public class Yodo1U3dPayInfo
{

	
	private string productId;


	public Yodo1U3dPayInfo ()
	{
		
	}


    public string ProductId
    {
        get
        {
            return this.productId;
        }
        set
        {
            productId = value;
        }
    }


	/// <summary>
	/// This builds a single-entry dictionary and serializes it, so a null productId is written
	/// under the key unchanged.
	/// </summary>
	public string toJson ()
	{
		Dictionary<string,string> json = new Dictionary<string,string>();
		json.Add("product_id",productId);
		return JSONObject.Serialize(json);
	}



	public static Yodo1U3dPayInfo toEntityForJson(string json)
	{
		Yodo1U3dPayInfo payInfo = new Yodo1U3dPayInfo();
		// An empty string returns an object with a null productId. Otherwise the key must exist,
		// because a dictionary indexer throws KeyNotFoundException when it is missing.
		if(string.Empty == json)
		{
			return payInfo;
		}

		Dictionary<string,object> jsonObj = (Dictionary<string,object>)Yodo1JSON.JSONObject.Deserialize(json);
		payInfo.productId = jsonObj["product_id"].ToString();
		return payInfo;
	}


}
