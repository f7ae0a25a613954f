/*
 * Holds one purchase the store returned, as five strings, and carries it to and from XML. The
 * XmlNode constructor reads the attributes id, receipt, data, price and currency, the same names
 * CreateNode writes, so a saved Purchase element can be turned back into a DLPurchase.
 */
using System.Xml;

/// <summary>
/// A purchase the store has given a receipt for, kept in the user data until its result is known.
/// </summary>
public class DLPurchase {

	public string unibillId;
	public string receipt;
	public string unibillIAPData;
	public string localisedPrice;
	public string isoCurrencyCode;

	public DLPurchase(string unibillId, string receipt, string unibillIAPData, string localisedPrice, string isoCurrencyCode) {
		this.unibillId = unibillId;
		this.receipt = receipt;
		this.unibillIAPData = unibillIAPData;
		this.localisedPrice = localisedPrice;
		this.isoCurrencyCode = isoCurrencyCode;
	}

	public DLPurchase(XmlNode node) : this(XmlDataHelper.GetAtrribiute(node, "id"), XmlDataHelper.GetAtrribiute(node, "receipt"),
		XmlDataHelper.GetAtrribiute(node, "data"), XmlDataHelper.GetAtrribiute(node, "price"), XmlDataHelper.GetAtrribiute(node, "currency")) {
	}

	/// <summary>
	/// The new element belongs to doc but is not inserted anywhere; the caller has to append it to
	/// a parent.
	/// </summary>
	public XmlNode CreateNode(XmlDocument doc) {
		XmlElement node = doc.CreateElement("Purchase");
		node.SetAttribute("id", unibillId);
		node.SetAttribute("receipt", receipt);
		node.SetAttribute("data", unibillIAPData);
		node.SetAttribute("price", localisedPrice);
		node.SetAttribute("currency", isoCurrencyCode);
		return node;
	}
}
