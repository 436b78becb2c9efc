using Aid4Mail5.Model;
using MVVM;

namespace Aid4Mail5.ViewModel
{
    /// <summary>
    /// HTTP or IMAP proxy settings. The helper engine keeps them: they are read, saved and tested
    /// through the query console (GetProxy, SetProxy, CheckProxy).
    /// </summary>
    public class Proxy_VM : Base_VM
    {
        private readonly ProxyType _proxyType;

        public Proxy_VM(ProxyType proxyType)
        {
            _proxyType = proxyType;
        }

        public bool Enabled { get; set; }
        public bool UseRegistry { get; set; }
        public string Server { get; set; } = "";
        public string Port { get; set; } = "";
        public string Protocol { get; set; } = "";
        public string UserName { get; set; } = "";
        public string Password { get; set; } = "";

        /// <summary>
        /// Reads the stored settings; without a reply the current values stay.
        /// </summary>
        public void LoadProxySettings(ProxyType proxyType)
        {
            ProxyArgs proxyArgs = A4MQueryConsoleModel.Get(false)?.GetProxy(proxyType.ToString());
            if (proxyArgs == null || proxyArgs.ErrorCode != (int)ErrorCode.Ok || proxyArgs.Result == null)
                return;

            Enabled = proxyArgs.Result.Enabled;
            UseRegistry = proxyArgs.Result.UseRegistry;
            Server = proxyArgs.Result.Server ?? "";
            Port = proxyArgs.Result.Port?.ToString() ?? "";
            Protocol = proxyArgs.Result.Protocol ?? "";
            UserName = proxyArgs.Result.UserName ?? "";
            Password = proxyArgs.Result.Password ?? "";
        }

        /// <summary>
        /// Saves the settings and gives the engine's reply. No reply counts as a failure.
        /// </summary>
        public ProxyArgs SaveProxySettings()
        {
            return A4MQueryConsoleModel.Get(false)?.SetProxy(_proxyType.ToString(), Enabled, UseRegistry, Server, _PortNumber(), Protocol, UserName, Password)
                ?? new ProxyArgs { ErrorCode = -1, ErrorMsg = "No reply from the helper engine." };
        }

        /// <summary>
        /// Tests the settings as they are now, before they are saved. No reply counts as a failure.
        /// </summary>
        public ProxyArgs CheckProxySettings()
        {
            return A4MQueryConsoleModel.Get(false)?.CheckProxy(_proxyType.ToString(), Enabled, UseRegistry, Server, _PortNumber(), Protocol, UserName, Password)
                ?? new ProxyArgs { ErrorCode = -1, ErrorMsg = "No reply from the helper engine." };
        }

        // The port box accepts digits only; an empty box sends no port.
        private int? _PortNumber()
        {
            return int.TryParse(Port, out int port) ? port : null;
        }
    }
}
