/*
 * Holds the Payload of an order current-status reply, filled by Newtonsoft.Json when
 * GetOrderCurrentStatus or SetOrderCurrentStatus parses the JSON body. It carries the order's
 * status and who set it, the manager and customer status types with their priorities, and the
 * statuses that may follow.
 */
namespace IntegracaoApiFastChannel.Entity
{
    using System;
    using System.Collections.Generic;

    public class PayloadCurrentStatus
    {
        public int OrderId { get; set; }
        public int OrderStatusId { get; set; }
        public int OrderStatusHistoryId { get; set; }
        public bool Removed { get; set; }
        public DateTime CreatedAt { get; set; }
        public int ResponsibleUserId { get; set; }
        public string ResponsibleUserName { get; set; }
        public string OrderStatusName { get; set; }
        public string OrderStatusDescription { get; set; }
        public bool IsActive { get; set; }
        public int Priority { get; set; }
        /// <summary>
        /// Kept as the raw string the JSON carries, not split into ids.
        /// </summary>
        public string PreviousOrderStatusIds { get; set; }
        public int ManagerStatusTypeId { get; set; }
        public string ManagerStatusTypeName { get; set; }
        public int ManagerStatusTypePriority { get; set; }
        public int CustomerStatusTypeId { get; set; }
        public string CustomerStatusTypeName { get; set; }
        public int CustomerStatusTypePriority { get; set; }
        public bool IsRemovable { get; set; }
        /// <summary>
        /// Stays null when the JSON has no such field.
        /// </summary>
        public List<PossibleNextStatus> PossibleNextStatuses { get; set; }
    }
}
