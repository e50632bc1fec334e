/*
 * Names one order type by id and description, with audit fields.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
    public class ApiOrderType
    {
        public int orderTypeId { get; set; }
        public string description { get; set; }
        public int createdBy { get; set; }
        public int updatedBy { get; set; }
        public System.DateTime createdAt { get; set; }
        public System.DateTime updatedAt { get; set; }
    }
}
