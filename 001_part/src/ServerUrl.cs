/*
 * An immutable url value that joins path parts with exactly one slash between them.
 */
namespace Torrotor.Framework.AssetBundle
{
    public interface IServerUrl
    {
        string Url { get; }

        IServerUrl Combine(string path);
    }

    public sealed class ServerUrl : IServerUrl
    {
        public ServerUrl(string url)
        {
            // Null becomes empty, so Combine never works on null.
            Url = url ?? string.Empty;
        }

        public string Url { get; private set; }

        public ServerUrl Combine(string path)
        {
            // For example, root/ combined with /v3 gives root/v3; only the joint is trimmed, so
            // inner slashes stay.
            return new ServerUrl(Url.TrimEnd('/') + "/" + path.TrimStart('/'));
        }

        IServerUrl IServerUrl.Combine(string path) => Combine(path);

        public override string ToString() => Url;

        public static explicit operator string(ServerUrl serverUrl) => serverUrl.Url;
    }
}
