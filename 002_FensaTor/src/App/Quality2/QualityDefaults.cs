namespace App.Quality2
{
	using FensaTor.PreProcessing;

	/// <summary>
	/// Default weights for scoring wireless channel-state frame quality.
	/// </summary>
	internal static class QualityDefaults
	{
		/// <summary>
		/// JarqueBera and Tempest weigh zero, so those metrics never affect the score.
		/// </summary>
		internal static readonly Quality.MetricWeights DefaultMetricWeights = new(
			Kurtosis: 15.0,
			JarqueBera: 0.0,
			Entropy: 5.0,
			KsStat: 20.0,
			Harm: 15.0,
			Tempest: 0.0
		);

		internal static int Version = 0;
	}
}
