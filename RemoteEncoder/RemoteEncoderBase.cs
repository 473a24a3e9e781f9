/*
 * Encoders derive from this so that clients hold proxies; checkConnection only exercises the round
 * trip.
 */
using System;

namespace melvimex.RemoteEncoder {
    public abstract class RemoteEncoderBase : MarshalByRefObject {
        public void checkConnection() { }
    }
}
