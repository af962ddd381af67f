/*
 * Wraps an XML body in the API request envelope, using the method name as both the method element
 * and the body wrapper.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown {
  internal static class Extensions {
    private const string requestPattern = @"<apiRequest xmlns=""http://www.pbx-server.example/api/1.0"">{2}<method>{0}</method><{0}>{1}</{0}></apiRequest>";
    private const string authPattern = @"<authentication><authenticationToken>{0}</authenticationToken></authentication>";

    internal static string AsApiRequestXml(this string xmlBody, string methodName, string authToken = "") {
      // The authentication block goes before the method element only when a token is given; an
      // empty token leaves that slot empty.
      return string.Format(requestPattern, methodName, xmlBody, authToken == "" ? "" : string.Format(authPattern, authToken));
    }
  }
}
