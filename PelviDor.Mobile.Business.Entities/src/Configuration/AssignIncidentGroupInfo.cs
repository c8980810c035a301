/*
 * Pairs an AssignIncidentGroupTypeEnum value with a description string.
 */
namespace PelviDor.Mobile.Business.Entities.Configuration
{
    public class AssignIncidentGroupInfo
    {
        public AssignIncidentGroupTypeEnum Id { get; set; }
        public string Description { get; set; }
    }
}
