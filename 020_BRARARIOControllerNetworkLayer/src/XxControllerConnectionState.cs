/*
 * Lists the stages a controller connection passes through, plus an unknown state.
 */
namespace BRARARIO.ControllerNetworkLayer
{
	public enum XxControllerConnectionState { Unknown, Connecting, Connected, Disconnecting, Disconnected }
}
