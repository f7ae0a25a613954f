/*
 * Star-attached component: Init registers it, Detach unregisters and destroys it, and star
 * detachment disables it.
 */
using UnityEngine;

public class StarAddOn : MonoBehaviour {

	protected Star star;
	//=========================

	public StarAddOn() {

	}

	public void Init(Star aStar) {
		star = aStar;
		star.AddAddOn(this);
	}

	public virtual void Detach() {
		star.RemoveAddOn(this);
		Destroy(this);
	}

	public virtual void OnStarDetached() {
		enabled = false;
	}
}
