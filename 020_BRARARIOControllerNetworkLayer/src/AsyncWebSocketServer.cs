using Newtonsoft.Json.Linq;
using Si.GeneratorLayer.TimeStampLayer;

using Si.Library;
using Si.Library.ExtensionMethods.Convert;
using Si.Library.ExtensionMethods.Observable;
using Si.Library.ExtensionMethods.String;
using Si.Library.Mathematics.Range;
using BRARARIO.ControllerMode.Controller;
using BRARARIO.ControllerMode.Timing;
using SI.MarsProxy;
using SI.MarsProxy.Model;
using SI.MarsProxy.Request;
using SI.MarsProxy.Request.Params;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Threading;
using WebSocket4Net;

namespace BRARARIO.ControllerNetworkLayer
{
	/// <summary>
	/// Single shared instance through Singleton; the private constructor stops other code from
	/// creating one directly.
	/// </summary>
	public class AsyncWebSocketServer : Singleton<AsyncWebSocketServer>
	{

		private AsyncWebSocketServer()
		{
		}
	}
}
