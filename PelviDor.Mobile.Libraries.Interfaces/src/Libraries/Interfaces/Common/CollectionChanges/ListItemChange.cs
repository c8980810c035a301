/*
 * Plain record of one changed list item: its ID, the kind of item, and the operation applied to
 * it.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges
{
    public class ListItemChange
    {
        public string ID { get; set; }
        public ListItemChangeTypeEnum Type { get; set; }
        public ListItemOperationEnum Operation { get; set; }
    }
}
