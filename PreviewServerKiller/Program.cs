/*
 * Opens and immediately closes a connection to a local named pipe, waiting at most 200
 * milliseconds and ignoring any failure.
 */
using System.IO.Pipes;

namespace melvimex.PreviewServerKiller {
	internal class Program {
		static void Main(string[] args) {
			try {
				using (var c = new NamedPipeClientStream(@"LoiLoFit.PreviewServer.Terminate")) {
					c.Connect(200);
				}
			} catch {
				//ok
			}
		}
	}
}
