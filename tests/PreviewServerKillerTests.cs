/*
 * Runs PreviewServerKiller.exe from the test assembly's folder as a child process and expects exit
 * code 0 both when a server listens on the terminate pipe, which it must then connect to, and when
 * none listens.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Xunit;

namespace melvimex.Tests {
	public class PreviewServerKillerTests {
		[Fact]
		public void killerConnectsToListeningServerAndReturnsQuietlyWithoutOne() {
			using (var pipe = new NamedPipeServerStream(@"LoiLoFit.PreviewServer.Terminate")) {
				var connected = Task.Run(() => pipe.WaitForConnection());
				Assert.Equal(0, runKiller());
				Assert.True(connected.Wait(5000));
			}
			Assert.Equal(0, runKiller());
		}

		private static int runKiller() {
			var path = Path.Combine(Path.GetDirectoryName(typeof(PreviewServerKillerTests).Assembly.Location), "PreviewServerKiller.exe");
			using (var killer = Process.Start(new ProcessStartInfo(path) { UseShellExecute = false })) {
				Assert.True(killer.WaitForExit(10000));
				return killer.ExitCode;
			}
		}
	}
}
