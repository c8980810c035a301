using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using Xunit;

namespace Libraries.Tests.Entities
{
    /// <summary>
    /// Service fields arrive as codes; the converters turn them into the enums the logic tests.
    /// </summary>
    public class SyncCodeConvertersTests
    {
        [Theory]
        [InlineData(" REC ", ServiceStateTypeEnum.ToBePicked)]
        [InlineData("FIN", ServiceStateTypeEnum.Delivered)]
        [InlineData("rec", ServiceStateTypeEnum.Unknow)]     // codes are case sensitive
        [InlineData("", ServiceStateTypeEnum.Unknow)]
        [InlineData(null, ServiceStateTypeEnum.Unknow)]
        public void StateCodesMapToStates(string code, ServiceStateTypeEnum expected)
        {
            Assert.Equal(expected, new ServiceStateTypeEnumConverter().Parse(code));
        }

        [Fact]
        public void CodesOfTheOtherServiceFieldsMapToTheirMembers()
        {
            Assert.Equal(CollectTypeEnum.ToBePaid, new CollectTypeEnumConverter().Parse("02"));
            Assert.Equal(ServiceTypeEnum.Picking, new ServiceTypeEnumConverter().Parse(2));
            Assert.Equal(LastChangeSourceEnum.NonDocumentedOnServer, new LastChangeSourceEnumParser().Parse("A"));
            Assert.Equal(ServiceReimbursementTypeEnum.Reimbursement, new ServiceReimbursementTypeEnumConverter().Parse("R"));
            Assert.Equal(ServiceCommitionTypeEnum.None, new ServiceCommitionTypeEnumConverter().Parse("?"));
            Assert.Equal("16", new ServiceFinalStateParser().Parse(" 16 "));
        }
    }
}
