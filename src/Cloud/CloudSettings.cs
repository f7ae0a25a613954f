namespace Cloud
{
	/// <summary>
	/// Cloud cover of a level: drift speeds, scales and alphas, and the appear timing. DataManager
	/// fills it from the "cloud" section of the game settings.
	/// </summary>
	public class CloudSettings
	{
		public float speed;
		public float slowDownSpeed;
		public float cloudsBaseScale;
		public float minCloudScale;
		public float maxCloudScale;
		public float motherCloudAlpha;
		public float minChildCloudAlpha;
		public float maxChildCloudAlpha;

		/// <summary>
		/// When set, the clouds go away at the end of the level and the times below come from the
		/// removeEndOfLevel node.
		/// </summary>
		public bool removeAtEndOfLevel;
		public float minAppearTime;
		public float maxAppearTime;
		public float minReappearTime;
		public float maxReappearTime;
		public float minAfterWindAppearTime;
		public float maxAfterWindAppearTime;
	}
}
