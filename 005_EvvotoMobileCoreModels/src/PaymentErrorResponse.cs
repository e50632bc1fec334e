namespace Evvoto.Mobile.Core.Models
{
  /// <summary>
  /// Error body from a card payment call, with optional Judo details.
  /// </summary>
  public class PaymentErrorResponse
  {
    public string message { get; set; }
    public string name { get; set; }
    public int status { get; set; }
    public JudoDetails judoDetails { get; set; }
  }
}
