// Stand-in for NetSparkleUpdater's enums, event types, interfaces and Ed25519Checker (only the members the client uses).
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;

namespace NetSparkleUpdater.Enums
{
    public enum UpdateStatus { UpdateAvailable, UpdateNotAvailable, CouldNotDetermine }
    public enum SecurityMode { Strict }
    /// <summary>
    /// This stub has no NotSilent, which NetSparkleUpdater defines, so an unset mode here is
    /// DownloadAndInstall.
    /// </summary>
    public enum UserInteractionMode { DownloadAndInstall, DownloadNoInstall }
}

namespace NetSparkleUpdater.Interfaces
{
    public interface IUIFactory { }

    public interface ISignatureVerifier
    {
        /// <summary>
        /// Returns a bool here, while NetSparkleUpdater's verifier returns a ValidationResult.
        /// </summary>
        bool VerifySignatureOfFile(string? signature, string path);
    }
}

namespace NetSparkleUpdater.Events
{
    public delegate void UpdateDetected(object sender, UpdateDetectedEventArgs e);
    public delegate void UpdateCheckFinished(object sender, UpdateStatus status);
    public delegate void DownloadEvent(AppCastItem item, string path);
    public delegate void DownloadErrorEvent(AppCastItem item, string path, Exception exception);
    public delegate void DownloadProgressEvent(object sender, AppCastItem item, ItemDownloadProgressEventArgs args);
    public delegate void CloseApplication();

    public class UpdateDetectedEventArgs : EventArgs
    {
        public AppCastItem LatestVersion { get; init; } = null!;
    }

    public class ItemDownloadProgressEventArgs(int progressPercentage, long bytesReceived) : EventArgs
    {
        public int ProgressPercentage { get; } = progressPercentage;
        public long BytesReceived { get; } = bytesReceived;
    }
}

namespace NetSparkleUpdater.SignatureVerifiers
{
    /// <summary>Checks a base64 Ed25519 signature of a file against a base64 public key (given, or read from the file that
    /// the setting CYTAVAN_UPDATER_KEY names, else from publicKeyFile in the working or application folder). Strict:
    /// without a valid key or signature nothing verifies.</summary>
    public class Ed25519Checker : ISignatureVerifier
    {
        private readonly Ed25519PublicKeyParameters? _key;

        public Ed25519Checker(SecurityMode mode, string? publicKey = null, string? publicKeyFile = "NetSparkle_Ed25519.pub")
        {
            if (publicKey is null && publicKeyFile is not null)
            {
                var path = Environment.GetEnvironmentVariable("CYTAVAN_UPDATER_KEY")
                    ?? (File.Exists(publicKeyFile) ? publicKeyFile : Path.Combine(AppContext.BaseDirectory, publicKeyFile));
                publicKey = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
            }
            try
            {
                _key = publicKey is null ? null : new Ed25519PublicKeyParameters(Convert.FromBase64String(publicKey));
            }
            catch (Exception e) when (e is FormatException or ArgumentException)
            {
                _key = null;
            }
        }

        public bool VerifySignatureOfFile(string? signature, string path)
        {
            if (_key is null || string.IsNullOrWhiteSpace(signature) || !File.Exists(path))
            {
                return false;
            }
            try
            {
                var signer = new Ed25519Signer();
                signer.Init(false, _key);
                var data = File.ReadAllBytes(path);
                signer.BlockUpdate(data, 0, data.Length);
                return signer.VerifySignature(Convert.FromBase64String(signature.Trim()));
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
