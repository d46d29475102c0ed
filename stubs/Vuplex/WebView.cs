/*
 * Stand-in for the Vuplex web view behind the game's web UI. It is no browser: it prints each
 * script it is given, and a message a page posts reaches the game's own handler, which prints it.
 */
namespace Vuplex.WebView.Internal
{
    public class BaseWebView
    {
        public void ExecuteJavaScript(string javaScript, Action<string> callback) =>
            Console.WriteLine("web view runs: " + javaScript);

        /// <summary>Where a page's window.vuplex.postMessage arrives.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void HandleMessageEmitted(string serializedMessage) =>
            Console.WriteLine("the game's web UI gets: " + serializedMessage);
    }
}

namespace Vuplex.WebView
{
    public sealed class CanvasWebViewPrefab
    {
        public Internal.BaseWebView WebView { get; } = new();
    }
}
