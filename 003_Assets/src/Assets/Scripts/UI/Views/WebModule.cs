namespace Modules.Web
{
    /// <summary>
    /// Shows an HTML page in a web view over the app. Here there is no web view: it keeps the page it was given.
    /// </summary>
    public class WebModule : Manager<WebModule>
    {
        public string Html { get; private set; }

        public void OpenHtml(string html)
        {
            Html = html;
        }

        public void CloseWebView()
        {
            Html = null;
        }
    }
}
