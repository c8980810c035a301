using System.Collections.Generic;
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Volumes;
using PelviDor.Mobile.Business.Logic.Operation;
using Xunit;

namespace Business.Tests
{
    public class VolumeDepositTests
    {
        [Fact]
        public void NewVolumesAreTheOnesToDepositUntilDeposited()
        {
            // A volume starts with no deposit state; the Citibox lists it as not deposited until
            // the locker takes it.
            var execution = new ServiceExecution { Volumes = new List<Volume> { new Volume { Number = 1 }, new Volume { Number = 2 } } };

            Assert.Equal(new[] { 1, 2 }, execution.GetVolumesToDeposit().Select(v => v.Number));

            execution.SetVolumeDepositState(1, VolumeDepositStateEnum.Deposited);

            Assert.Equal(new[] { 2 }, execution.GetVolumesToDeposit().Select(v => v.Number));
            Assert.Equal(1, execution.CountDepositedVolumes());
        }
    }
}
