using Velrovo.Platform.Toolbox;

namespace Velrovo.UniConnect.Headset.Sennheiser;

/// <summary>
/// The delegate representing the handler for responses from the Sennheiser controller.
/// </summary>
/// <param name="success">Indicates whether the operation was successful.</param>
/// <param name="response">Contains the response message from the Sennheiser headset.</param>
public delegate void SennheiserResponseHandler(bool success, Messages.SennheiserAckMessage response);
