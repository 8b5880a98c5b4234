/*
 * Provides one shared instance through the Singleton base, and its private constructor blocks
 * outside construction.
 */
using Newtonsoft.Json.Linq;
using Singleton;

using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using WebSocket4Net;

namespace BRARARIO.ControllerNetworkLayer
{
	public class AsyncWebSocketServer : Singleton<AsyncWebSocketServer>
	{

		private AsyncWebSocketServer()
		{
		}
	}
}
