namespace PelviDor.Mobile.Business.Logic.Sync
{
	using PelviDor.Mobile.Business.Entities.Operation;
	using PelviDor.Mobile.Business.Entities.Sync;
	using PelviDor.Mobile.Business.Logic.Messaging;
	using PelviDor.Mobile.Libraries.Utilities.Sync;

	/// <summary>
	/// Definition of user message to statistic parser.
	/// </summary>
	/// <seealso cref="PelviDor.Mobile.Libraries.Utilities.Sync.SyncTypeConverter{PelviDor.Mobile.Business.Entities.Sync.UserMessage, PelviDor.Mobile.Business.Entities.Operation.Statistic}" />
	public class UserMessageToStatisticConverter : SyncTypeConverter<UserMessage, Statistic>
	{
		/// <summary>
		/// Gets the target object.
		/// </summary>
		/// <param name="originObject">The origin object.</param>
		/// <returns>A statistic entity</returns>
		public override Statistic GetTargetObject(UserMessage originObject)
		{
			var statistic = new Statistic();

			// Only RecordUID and RowVersion are copied from the message; every other statistic
			// field comes from parsing Text.
			statistic.RecordUID = originObject.RecordUID;
			statistic.RowVersion = originObject.RowVersion.ToArray();

			// The shared StatisticMessage parser fills the statistic in place from the raw message
			// text.
			StatisticMessage.Instance.Parse(statistic, originObject.Text);

			return statistic;
		}

		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A statistic entity instance</returns>
		public override Statistic Parse(UserMessage value)
		{
			// Parse simply delegates, so any change belongs in GetTargetObject.
			var statistic = this.GetTargetObject(value);

			return statistic;
		}
	}
}
