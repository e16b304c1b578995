namespace App.Quality2
{
	using FensaTor.PreProcessing;

	/// <summary>
	/// Default weights for scoring light-frame quality (Quality.scoreCohort).
	/// </summary>
	internal static class QualityDefaults
	{
		/// <summary>
		/// Hfr and Background weigh zero, so those metrics never affect the score.
		/// </summary>
		internal static readonly Quality.MetricWeights DefaultMetricWeights = new(
			fwhm: 15.0,
			hfr: 0.0,
			eccentricity: 5.0,
			starCount: 20.0,
			snr: 15.0,
			background: 0.0
		);

		internal static int Version = 0;
	}
}
