// Stand-in for the Colorful FX gradient-ramp image effect: keeps the blend amount it is given.
using UnityEngine;

public class CC_GradientRamp : MonoBehaviour
{
	public float amount = 1f;
}
