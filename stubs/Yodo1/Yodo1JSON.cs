// Stand-in for the Yodo1 SDK's JSON helper (flat objects of strings). src calls it as a class (Yodo1JSON.Serialize) and, through `using static`, its JSONObject.
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;

public class Yodo1JSON
{
	public class JSONObject : Yodo1JSON { }

	public static string Serialize(IDictionary<string, string> dic)
	{
		MemoryStream stream = new MemoryStream();
		DataContractJsonSerializerSettings settings = new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true };
		new DataContractJsonSerializer(typeof(Dictionary<string, string>), settings).WriteObject(stream, new Dictionary<string, string>(dic));
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	/// <summary>Returns a Dictionary&lt;string, object&gt; of the object's members, each value as its text.</summary>
	public static object Deserialize(string json)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max)) {
			foreach (XElement member in XElement.Load(reader).Elements()) {
				XAttribute item = member.Attribute("item");
				dic[item != null ? item.Value : member.Name.LocalName] = member.Value;
			}
		}
		return dic;
	}
}
