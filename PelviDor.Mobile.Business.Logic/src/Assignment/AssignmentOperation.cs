/*
 * Holds one assignment operation: an id and description fixed at construction and an order that
 * callers may change afterwards.
 */
namespace PelviDor.Mobile.Business.Logic.Assignment
{
    public class AssignmentOperation
    {
        public string Id { get; private set; }

        public string Description { get; private set; }

        public int Order { get; set; }

        public AssignmentOperation(string id, string description, int order)
	    {
            Id = id;
            Description = description;
            Order = order;
        }
    }
}
