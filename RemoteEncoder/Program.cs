/*
 * Server process that hosts the three encoder types as remoting singletons over an IPC channel,
 * then blocks on a named pipe until a client writes the line kill. A named mutex stops a second
 * instance from running, so repeated launches by the client are harmless.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;

namespace melvimex.RemoteEncoder {
    class Program {
        internal static readonly string pipeName = "DravoNia.DravoNiaFit.RemoteEncoder";
        private static Mutex mutex;

        static void Main(string[] args) {
            mutex = new Mutex(false, "DravoNia.DravoNiaFit.RemoteEncoder");
            try {
                // WaitOne(0) returns at once, and this instance exits if another owns the mutex;
                // an AbandonedMutexException still grants ownership, so startup continues.
                if (!mutex.WaitOne(0)) return;
            } catch(AbandonedMutexException) {}

            var cp = new BinaryClientFormatterSinkProvider();
            var sp = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Low };

            // portName comes from Url.HostName, the same host part the client's ipc URLs use, so
            // both sides meet on one port.
            var settings = new System.Collections.Hashtable {
                {"name", Url.WmvName},
                {"portName", Url.HostName},
                {"priority", "20"},
                {"typeFilterLevel", "Low"},
                {"tokenImpersonationLevel", "Impersonation"},
                {"secure", "True"},
                {"exclusiveAddressUse", false}
            };
            var channel = new IpcChannel(settings, cp, sp);
            ChannelServices.RegisterChannel(channel, (object)channel is ISecurableChannel);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(WmvRemoteEncoder), Url.WmvName, WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(LfjtsRemoteEncoder), Url.LfjtsName, WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Mpeg2BDRemoteEncoder), Url.Mpeg2BDName, WellKnownObjectMode.Singleton);

            // Each pipe connection is read for one line. Anything other than kill, including a
            // probe that closes without writing, loops back. An error waits 100 ms before a fresh
            // pipe is made.
            for(; ; ) {
                try {
                    using (var pipe = new NamedPipeServerStream(pipeName)) {
                        pipe.WaitForConnection();
                        using (var reader = new StreamReader(pipe)) {
                            if ("kill" == reader.ReadLine()) {
                                break;
                            }
                        }
                    }
                } catch (Exception) {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
