using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;
using Xunit;

namespace Libraries.Tests.Entities
{
    /// <summary>
    /// A downloaded service is copied onto the local entity by its sync attributes, each coded
    /// field going through its parser.
    /// </summary>
    public class ServiceDetailsSyncMappingTests
    {
        private class Converter : SyncTypeConverter<ServiceDetails, ServiceEntity>
        {
            public override ServiceEntity GetTargetObject(ServiceDetails originObject)
            {
                var entity = new ServiceEntity();
                GetTargetObjectFromAttributes(entity, originObject);
                return entity;
            }

            public override ServiceEntity Parse(ServiceDetails value) => GetTargetObject(value);
        }

        [Fact]
        public void CodedFieldsArriveAsTheirEnums()
        {
            SyncEntityInfoList.Instance.Add(typeof(ServiceDetails).Name, new SyncEntityInfo(typeof(ServiceDetails)));
            var details = new ServiceDetails
            {
                ServiceCode = "SC1",
                CurrentState = " FIR",
                CollectType = "02",
                ServiceType = 2,
                LastChangeSource = "A",
                FinalState = "16 "
            };

            var entity = new Converter().GetTargetObject(details);

            Assert.Equal("SC1", entity.ServiceCode);
            Assert.Equal(ServiceStateTypeEnum.Picked, entity.CurrentState);
            Assert.Equal(CollectTypeEnum.ToBePaid, entity.CollectType);
            Assert.Equal(ServiceTypeEnum.Picking, entity.ServiceType);
            Assert.Equal(LastChangeSourceEnum.NonDocumentedOnServer, entity.LastChangeSource);
            Assert.Equal("16", entity.FinalState);
        }
    }
}
