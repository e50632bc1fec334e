using System;

namespace Evvoto.Mobile.Core.Models
{
  /// <summary>
  /// Receipt of a successful Judo card payment or card registration, as the payment web page
  /// posts it.
  /// </summary>
  public class PaymentSuccessResponse
  {
    public long receiptId { get; set; }
    public string yourPaymentReference { get; set; }
    public DateTime createdAt { get; set; }
    public string result { get; set; }
    public string message { get; set; }
    public decimal amount { get; set; }
    public JudoCardDetails cardDetails { get; set; }
    public Consumer consumer { get; set; }
    public JudoDevice device { get; set; }
    public JudoThreeDSecure threeDSecure { get; set; }
  }

  /// <summary>
  /// The card of a receipt; cardType is the Judo card type number and endDate its expiry as MMYY.
  /// </summary>
  public class JudoCardDetails
  {
    public string cardLastfour { get; set; }
    public string endDate { get; set; }
    public string cardToken { get; set; }
    public int cardType { get; set; }
  }
}
