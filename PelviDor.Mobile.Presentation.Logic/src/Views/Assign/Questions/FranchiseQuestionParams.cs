namespace PelviDor.Mobile.Presentation.Logic.Views.Assign.Questions
{
	/// <summary>
	/// Parameters to handle FranchiseQuestion
	/// </summary>
	public class FranchiseQuestionParams
	{
		/// <summary>
		/// True if the service has a corrected franchise in other assignment already
		/// </summary>
		public bool HasCorrectedFranchise { get; set; }

		/// <summary>
		/// ServiceNumber
		/// </summary>
		public string ServiceNumber { get; set; }

		/// <summary>
		/// Franchise that is in the barcode
		/// </summary>
		public string BarcodeFranchise { get; set; }

		/// <summary>
		/// New franchise
		/// </summary>
		public string NewFranchiseId { get; set; }

		/// <summary>
		/// Previous franchise
		/// </summary>
		public string PreviousFranchiseId { get; set; }

		/// <summary>
		/// Franchise that was used in the view when the service was read
		/// </summary>
		public string DefaultFranchiseID { get; set; }
	}
}
