/*
 * Reloads the shared current execution on initialization and keeps its pending status, then reads
 * the execution mode and last selected service id from that same CurrentExecution instance.
 */
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Presentation.Logic.Views.Initialization
{
	using Common;
	using PelviDor.Mobile.Business.Entities.Operation;
	using System;
	using System.Threading.Tasks;

	public class InitializationPresentation : PresentationBase
	{
		/// <summary>
		/// Get the the execution pending status (execution state and session expiration) 
		/// </summary>
		public ExecutionPendingEnum ExecutionPending { get; private set; }

		public InitializationPresentation() : base("initialization")
		{
		}

		public override async Task InitializeAsync()
		{
			// GetExecutionParameters reads the state this reload leaves in the shared instance, so
			// it reflects reloaded data only after this call completes.
			this.ExecutionPending = await CurrentExecution.Instance.ReloadAsync();
		}

		public Tuple<ExecutionModeEnum, string> GetExecutionParameters()
		{
			var currentExecution = CurrentExecution.Instance;

			var executionMode = currentExecution.Execution.Mode;
			var lastSelectedSerivceId = currentExecution.Execution.LastSelectedServiceID;

			return new Tuple<ExecutionModeEnum, string>(executionMode, lastSelectedSerivceId);
		}
	}
}
