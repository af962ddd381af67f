/*
 * Reads the nonce from authenticationNonce; acceptedHashMethods children are kept out of the
 * fallback complex-object parsing.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiObjects;

[ParsingIgnore("acceptedHashMethods")]
public class AuthenticationNonce:ApiObject
{
    [ParsingTag("authenticationNonce", " ")]
    public string Nonce { get; set; } = "";
}
