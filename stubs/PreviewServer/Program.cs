// Stand-in for the preview server, which is not on this machine: it only waits for the terminate signal and exits.
using System;
using System.IO.Pipes;

namespace melvimex.PreviewServer {
	internal class Program {
		static void Main(string[] args) {
			using (var pipe = new NamedPipeServerStream(@"LoiLoFit.PreviewServer.Terminate")) {
				Console.WriteLine("preview server: waiting on LoiLoFit.PreviewServer.Terminate");
				pipe.WaitForConnection();
				Console.WriteLine("preview server: told to terminate");
			}
		}
	}
}
