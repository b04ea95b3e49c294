/*
 * One status an order may move to next, an entry of PayloadCurrentStatus.PossibleNextStatuses;
 * PreviousStatusIds stays the raw string from the JSON.
 */
namespace IntegracaoApiFastChannel.Entity
{
    public class PossibleNextStatus
    {
        public int OrderStatusId { get; set; }
        public string OrderStatusName { get; set; }
        public string OrderStatusDescription { get; set; }
        public int ManagerStatusTypeId { get; set; }
        public int CustomerStatusTypeId { get; set; }
        public bool IsActive { get; set; }
        public int Priority { get; set; }
        public string PreviousStatusIds { get; set; }
    }
}
