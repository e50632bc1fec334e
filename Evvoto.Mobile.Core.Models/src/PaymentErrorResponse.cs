using System.Collections.Generic;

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

  /// <summary>
  /// Judo error code and message, with the details of each failed field.
  /// </summary>
  public class JudoDetails
  {
    public int code { get; set; }
    public string message { get; set; }
    public List<JudoErrorDetail> details { get; set; }
  }

  public class JudoErrorDetail
  {
    public int code { get; set; }
  }
}
