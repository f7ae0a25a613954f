/*
 * Holds an item's refill timing read from XML child elements: the amount, the item count and the
 * auto-fill ceiling, which _Change can override selectively.
 */
using System.Xml;
using UnityEngine;

public class InGameItemTimeCost {
	int 				_amount;
	int					_itemCount;
	int					_maxAutoFillCount;
	
	public InGameItemTimeCost(XmlNodeList nodeList) {
		foreach (XmlNode node in nodeList) {
			switch (node.Name) {
			case "amount":
				_amount = int.Parse(node.InnerText);
				break;
			case "itemCount":
				_itemCount = int.Parse(node.InnerText);
				break;
			// Stored in _maxAutoFillCount. A missing element leaves its field at 0, which for this
			// field disables auto-fill, and non-numeric text makes int.Parse throw.
			case "maxAutoFillAmount":
				_maxAutoFillCount = int.Parse(node.InnerText);
				break;
			}
		}
	}
	
	public 	int 		amount {
		get {
			return _amount;
		}
	}

	public	int	 		itemCount {
		get {
			return _itemCount;
		}
	}

	public	int			maxAutoFillCount {
		get {
			return _maxAutoFillCount;
		}
	}

	public	bool		autoFillEnabled {
		get {
			return _maxAutoFillCount > 0;
		}
	}
	
	public void _Change(int amount, int itemCount, int maxAutoFillCount) {
		// Only positive arguments overwrite, so _Change(0, 5, -1) updates itemCount alone.
		if (amount > 0) {
			_amount = amount;
		}
		if (itemCount > 0) {
			_itemCount = itemCount;
		}
		if (maxAutoFillCount > 0) {
			_maxAutoFillCount = maxAutoFillCount;
		}
	}
}
