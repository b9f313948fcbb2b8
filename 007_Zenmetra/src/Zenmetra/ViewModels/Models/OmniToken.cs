/*
 * Holds a token response as plain settable properties, with the user's details nested in a
 * separate Data object. There is no logic or validation, so each value is whatever gets assigned.
 */
namespace Zenmetra.ViewModels.Models
{
  public class OmniToken
  {
    public string access_token { get; set; }
    /// <summary>
    /// Null unless assigned, since nothing here creates a Data instance; check it before reading
    /// nested fields.
    /// </summary>
    public Data data { get; set; }
    public long expires_in { get; set; }
    public int refresh_expires { get; set; }
    public string refresh_token { get; set; }
    public string session_id { get; set; }
  }
  /// <summary>
  /// Every field is a string, including flag-like and time-like ones, so any parsing falls to
  /// callers.
  /// </summary>
  public class Data
  {
    public string id { get; set; }
    public string domain { get; set; }
    public string eid { get; set; }
    public string gender { get; set; }
    public string ismaster { get; set; }
    public string last_login { get; set; }
    public string locked { get; set; }
    public string loginname { get; set; }
    public string passport_uid { get; set; }
    public string realName { get; set; }
    public string shopexid { get; set; }
    public string tid { get; set; }
    public string username { get; set; }
    public string uuid { get; set; }
  }
}
