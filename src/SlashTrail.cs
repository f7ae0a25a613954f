/*
 * Drives a trail emitter that follows the touch point, coloured by slash type, plus a particle
 * effect used only for the power slash. Draw moves the trail and starts emitting; Stop ends
 * emission. SetSlashType recolours the trail's colour keys and turns the particle on or off to
 * match.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;
public class SlashTrail : MonoBehaviour 
{
	[Header("Linked Objects")]
	public PowerSlashParticle powerSlashParticle;
	
	private SlashType slashType;
	private SmoothTrail slashTrail;
	private bool slashTrailEnabled;
	
	private void Awake() 
	{
		slashTrail = GetComponent<SmoothTrail>();
	}

	public void Draw(Vector3 position) 
	{
		transform.position = position;
		if (!slashTrailEnabled) 
		{
			// Start also runs as Unity's start message, so emission begins as soon as the
			// component starts.
			Start();
		}
	}
	
	public void Start() 
	{	
		// The flag makes repeated starts and stops harmless.
		if (slashTrailEnabled) return;
		
		slashTrailEnabled = true;
		slashTrail.Emit = true;
		
		if (slashType == SlashType.PowerSlash) 
		{
			powerSlashParticle.Show();
		}
	}
	
	public void Stop() 
	{
		if (!slashTrailEnabled) return;
		
		slashTrailEnabled = false;
		slashTrail.Emit = false;
		
		if (slashType == SlashType.PowerSlash) 
		{
			powerSlashParticle.Hide();
		}
	}
	
	public void SetSlashType(SlashType type) 
	{
		// Setting the same type again returns without recolouring.
		if (slashType == type) return;
		
		if (type == SlashType.NormalSlash) 
		{
			ChangeColor(Color.white);
		}
		else if (type == SlashType.PowerSlash) 
		{
			ChangeColor(Color.red);
		}
		else if (type == SlashType.BossMid) 
		{
			ChangeColor(Color.yellow);
		}
		else if (type == SlashType.BossHi) 
		{
			ChangeColor(Color.green);
		}
		
		//fx for different slash
		if (slashType == SlashType.PowerSlash) 
		{
			powerSlashParticle.Hide();
		}
		else if (slashTrailEnabled && type == SlashType.PowerSlash) 
		{
			powerSlashParticle.Show();
		}
		
		slashType = type;
	}
	
	private void ChangeColor(Color color) 
	{
		var colorKeys = slashTrail.TrailData.ColorOverLife.colorKeys;
		var count = colorKeys.Length;		
		for (int i=0; i<count; i++) 
		{
			colorKeys[i].color = color;
		}
		// The edited keys are assigned back so the new colour takes effect; alpha keys are left as
		// they were.
		slashTrail.TrailData.ColorOverLife.colorKeys = colorKeys;
	}
}
