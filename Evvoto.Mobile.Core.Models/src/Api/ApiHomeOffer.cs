/*
 * Holds a single string value, which is the whole content of this type.
 */
namespace Evvoto.Mobile.Core.Models.Api
{
 public class ApiHomeOffer
{
public string value { get; set; }
}
}
