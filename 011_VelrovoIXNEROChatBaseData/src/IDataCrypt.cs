/*
 * Contract for turning a string into encrypted text and back.
 */
namespace Velrovo.IXNERO.ChatBase.Data;

public interface IDataCrypt
{
    string Encrypt(string data);
    string Decrypt(string data);
}
