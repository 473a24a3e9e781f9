/*
 * Client side of a remoting setup in which the encoders run in a separate RemoteEncoder.exe
 * process. startServer or createServer launches that process and waits until its named pipe
 * answers. initialize registers the three encoder types, so creating one yields a proxy to the
 * server's singleton. ensureConnection probes a proxy, and killServer sends the pipe command that
 * ends the server loop. Call initialize once, before constructing any encoder.
 */
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;

namespace melvimex.RemoteEncoder {
    public static class Client {
        public static void initialize() {
            var c = new IpcChannel();
            // ensureSecurity is set to whether the channel implements ISecurableChannel.
            ChannelServices.RegisterChannel(c, (object)c is ISecurableChannel);

            WellKnownClientTypeEntry entry = new WellKnownClientTypeEntry(typeof(WmvRemoteEncoder), Url.WmvEncoder);
            RemotingConfiguration.RegisterWellKnownClientType(entry);
            entry = new WellKnownClientTypeEntry(typeof(LfjtsRemoteEncoder), Url.LfjtsEncoder);
            RemotingConfiguration.RegisterWellKnownClientType(entry);
            entry = new WellKnownClientTypeEntry(typeof(Mpeg2BDRemoteEncoder), Url.Mpeg2BDEncoder);
            RemotingConfiguration.RegisterWellKnownClientType(entry);
            string dummy;
            // Builds a message sink for the WMV URL; the sink and its object URI output are
            // discarded.
            c.CreateMessageSink(Url.WmvEncoder, null, out dummy);
        }

        public static void ensureConnection(RemoteEncoderBase connection) {
            // Makes up to three attempts (retry 0, 1, 2) with no delay between them; a
            // RemotingException on the third is rethrown, and any other exception propagates at
            // once.
            for (int retry = 0; 2 >= retry; ++retry) {
                try {
                    connection.checkConnection();
                } catch (RemotingException) {
                    if (2 <= retry)
                        throw;
                    continue;
                }
                break;
            }
        }

        public static IDisposable createServer() {
            startServer();
            return new ServerKiller();
        }

        public static void startServer() {
            // Launches at most twice, each launch followed by up to five 2000 ms connect attempts
            // with a 1000 ms sleep after each failure; a second launch exits by itself if the
            // first already holds the mutex taken in Program.
            for (int i = 0; 2 > i; ++i) {
                Process.Start(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), 
                        "RemoteEncoder.exe"));
                for (int j = 0; 5 > j; ++j) {
                    try {
                        using (var pipe = new NamedPipeClientStream(Program.pipeName)) {
                            pipe.Connect(2000);
                            // A successful connect is the readiness test; closing without writing
                            // gives the server's ReadLine no kill line, so the server keeps
                            // running.
                            return;
                        }
                    } catch (Exception) {
                        Thread.Sleep(1000);
                    }
                }
            }
            throw new Exception("failed to start remote encoder");
        }

        public static void killServer() {
            using (var pipe = new NamedPipeClientStream(Program.pipeName)) {
                // Throws TimeoutException when no server listens within 2000 ms, which
                // ServerKiller relies on.
                pipe.Connect(2000);
                using (var writer = new StreamWriter(pipe)) {
                    writer.WriteLine("kill");
                }
            }
        }

        private sealed class ServerKiller : IDisposable {
            public void Dispose() {
                try {
                    killServer();
                } catch (TimeoutException) {
                    // the server has already exited
                }
            }
        }
    }
}
