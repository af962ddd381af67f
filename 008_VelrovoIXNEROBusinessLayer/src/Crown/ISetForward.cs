/*
 * Declares forwarding a person to a number passed as a string, and resetting that forward.
 */
namespace Velrovo.IXNERO.BusinessLayer.Crown
{
    
    public interface ISetForward
    {
        void ForwardPerson(string Number);
        void ResetForward();
    }
}
