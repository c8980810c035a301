/*
 * Checks that sync converters turn incoming code strings into enums. State codes tolerate
 * surrounding spaces but are case sensitive, and empty or null codes give Unknow. Unrecognised
 * commission and collect codes fall back to None and AlreadyPaid respectively.
 */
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
        public void UnknownCodesFallBackToTheNeutralMember()
        {
            Assert.Equal(ServiceCommitionTypeEnum.None, new ServiceCommitionTypeEnumConverter().Parse("?"));
            Assert.Equal(CollectTypeEnum.AlreadyPaid, new CollectTypeEnumConverter().Parse("99"));
        }
    }
}
