namespace melvimex.RemoteEncoder {
    internal static class Url {
        /// <summary>
        /// The server uses this as its IPC port name, so it must match the host part of every
        /// client URL.
        /// </summary>
        internal static string HostName {
            get { return "localhost:48910"; }
        }
        internal static string WmvEncoder {
            get { return getUrl(WmvName); }
        }
        internal static string WmvName {
            get { return "WMVEncoder.rem"; }
        }
        internal static string LfjtsEncoder {
            get { return getUrl(LfjtsName); }
        }
        internal static string LfjtsName {
            get { return "LfjtsEncoder.rem"; }
        }
        internal static string Mpeg2BDEncoder {
            get { return getUrl(Mpeg2BDName); }
        }
        internal static string Mpeg2BDName {
            get { return "Mpeg2BDEncoder.rem"; }
        }
        private static string getUrl(string name) {
            return string.Format("ipc://{0}/{1}", HostName, name);
        }
    }
}
