using UnityEngine;
using Ixtefen.JSON;

public class Energy {

	/// <summary>
	/// Split the given energy count into full energy units 
	/// and the residue of the last unit
	/// </summary>
	/// <param name="energyCount">Number of lose energy</param>
	/// <param name="majorCount">Given count of full energy</param>
	/// <param name="minorCount">Given count of residue time to recover the rest of energy</param>
	public static void GetEnergyCounts (int energyCount, out int majorCount, out int minorCount)
	{
		// energyUnit must not be zero, or the division throws.
		int energyUnit = DataManager.Instance.basicSettings.energyUnit;
		
		majorCount = energyCount / energyUnit;
		minorCount = energyCount % energyUnit;
		
		if(minorCount > 0)
		{
			//+1 to take in account what is already there
			majorCount = majorCount + 1; 
		}
		else if(majorCount>0 && minorCount==0)
		{
			minorCount = energyUnit; 
		}
	}
	
}
