/*
 * Models an e-voucher card type with its class and a nested configuration that holds price,
 * images, validity window, active flag, ordering and group. A separate type bundles the admin
 * evoucher, its admin configuration and card details in one object.
 */
using System;

namespace Evvoto.Mobile.Core.Models.Api
{
	public class ApiEvoucher
	{
		public int cardTypeId { get; set; }
		public string description { get; set; }
		public string code { get; set; }
		public int cardTypeClassId { get; set; }
		public string cardTypeClassName { get; set; }
		public DateTime createdAt { get; set; }
		public DateTime updatedAt { get; set; }
		public ApiEvoucherConfiguration configuration { get; set; }
	}

	public class ApiEvoucherConfiguration
	{
		public int cardTypeId { get; set; }
		public string code { get; set; }
		public string description { get; set; }
		public string longDescription { get; set; }
		public string additionalInfo { get; set; }
		public int nPeople { get; set; }
		public bool allowEditQty { get; set; }
		/// <summary>
		/// Price is a float here, while the other money fields in these models use decimal or
		/// double.
		/// </summary>
		public float price { get; set; }
		public string websiteImageUrl { get; set; }
		public string voucherDesignUrl { get; set; }
		public int validFor { get; set; }
		public DateTime startDate { get; set; }
		public DateTime endDate { get; set; }
		public bool isActive { get; set; }
		public int orderSequence { get; set; }
		public ApiEvoucherGroup group { get; set; }
		/// <summary>
		/// Delivery options are untyped objects, so the shape of each element is not fixed by this
		/// model.
		/// </summary>
		public object[] deliveryOptions { get; set; }

	}

	/// <summary>
	/// Display grouping for vouchers: name, description, whether to show the title, and the group's
	/// order.
	/// </summary>
	public class ApiEvoucherGroup {
		public int voucherGroupId { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public bool displayTitle { get; set; }
		public int orderGroup { get; set; }
	}

	/// <summary>
	/// Groups an admin evoucher, its admin configuration and its card details.
	/// </summary>
	public class ApiEvoucherAdminDetailed {
		public ApiEvoucherAdmin evoucher { get; set; }
		public ApiEvoucherAdminConfiguration configuration { get; set; }
		public ApiEvoucherAdminCardDetails cardDetails { get; set; }
	}
}
