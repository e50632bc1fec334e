// Stand-in for the phone's web view of the Judo payment page (part of stubs/Device; on Android, RENBEMEX.Droid's
// JudoWebViewRenderer and its JSBridge): loads the address a JudoWebView shows, shows the page's headings,
// paragraphs, entries and buttons as views, posts a form when one of its buttons is tapped, and hands the
// argument of a page's invokeCSharpAction('...') call to JudoWebView.InvokeAction on the main thread, as the
// renderer's script bridge does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using Evvoto.Mobile.Core.XamarinForms.Controls;
using Xamarin.Forms;

namespace StandInDevice
{
    public class WebPage
    {
        private static readonly ConditionalWeakTable<JudoWebView, WebPage> Pages = new ConditionalWeakTable<JudoWebView, WebPage>();
        private static readonly HttpClient Http = new HttpClient();
        private static readonly Regex BridgeCall = new Regex(@"invokeCSharpAction\(\s*(['""])((?:\\.|(?!\1)[^\\])*)\1\s*\)");
        private static int _loading;

        private readonly JudoWebView _view;
        private readonly Dictionary<IElement, Entry> _entries = new Dictionary<IElement, Entry>();
        private string _source;
        private int _version;
        private Uri _address;

        private WebPage(JudoWebView view) => _view = view;

        /// <summary>True while a page is on its way.</summary>
        public static bool Loading => Volatile.Read(ref _loading) > 0;

        public string Title { get; private set; }

        /// <summary>The page as views; null until it has loaded.</summary>
        public View Content { get; private set; }

        /// <summary>The web view's page; a new address is loaded (on the main thread, as the screen is drawn).</summary>
        public static WebPage Of(JudoWebView view)
        {
            var page = Pages.GetValue(view, v => new WebPage(v));
            var source = (view.Source as UrlWebViewSource)?.Url;
            if (source != page._source)
            {
                page._source = source;
                page.Title = null;
                page.Content = null;
                if (!string.IsNullOrEmpty(source))
                    page.Load(() => Http.GetAsync(source));
            }
            return page;
        }

        private void Load(Func<Task<HttpResponseMessage>> request)
        {
            var version = ++_version;
            Interlocked.Increment(ref _loading);
            Task.Run(async () =>
            {
                string html;
                Uri address = null;
                try
                {
                    using (var response = await request())
                    {
                        address = response.RequestMessage.RequestUri;
                        html = await response.Content.ReadAsStringAsync();
                    }
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException)
                {
                    html = "<title>Web page not available</title><p>" + System.Net.WebUtility.HtmlEncode(e.Message) + "</p>";
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (version == _version)
                            Show(html, address);
                    }
                    finally
                    {
                        Interlocked.Decrement(ref _loading);
                    }
                });
            });
        }

        private void Show(string html, Uri address)
        {
            var document = new HtmlParser().ParseDocument(html);
            _address = address;
            _entries.Clear();
            Title = document.Title;
            var layout = new StackLayout();
            foreach (var element in document.QuerySelectorAll("h1, h2, h3, h4, h5, h6, p, input, button"))
            {
                var type = element.GetAttribute("type")?.ToLowerInvariant();
                if (element.LocalName == "button" || type == "submit")
                {
                    var button = new Button { Text = element.LocalName == "button" ? Text(element) : element.GetAttribute("value") };
                    var form = element.Closest("form");
                    button.Clicked += (s, e) => Submit(form, element);
                    layout.Children.Add(button);
                }
                else if (element.LocalName == "input" && type != "hidden")
                {
                    var entry = new Entry { Placeholder = Text(element.Closest("label")) ?? element.GetAttribute("name"), Text = element.GetAttribute("value") };
                    _entries[element] = entry;
                    layout.Children.Add(entry);
                }
                else if (element.LocalName != "input")
                    layout.Children.Add(new Label { Text = Text(element) });
            }
            layout.Parent = _view;
            Content = layout;

            foreach (var script in document.QuerySelectorAll("script"))
                foreach (Match call in BridgeCall.Matches(script.TextContent))
                    _view.InvokeAction(Unescape(call.Groups[2].Value));
        }

        private static string Text(IElement element)
        {
            var text = element == null ? "" : Regex.Replace(element.TextContent, @"\s+", " ").Trim();
            return text.Length == 0 ? null : text;
        }

        /// <summary>Sends the form's fields (the entries as typed) and the tapped button's name and value.</summary>
        private void Submit(IElement form, IElement button)
        {
            if (form == null)
                return;
            var fields = new List<KeyValuePair<string, string>>();
            foreach (var input in form.QuerySelectorAll("input"))
            {
                var name = input.GetAttribute("name");
                if (!string.IsNullOrEmpty(name) && input.GetAttribute("type")?.ToLowerInvariant() != "submit")
                    fields.Add(new KeyValuePair<string, string>(name, _entries.TryGetValue(input, out var entry) ? entry.Text ?? "" : input.GetAttribute("value") ?? ""));
            }
            if (!string.IsNullOrEmpty(button.GetAttribute("name")))
                fields.Add(new KeyValuePair<string, string>(button.GetAttribute("name"), button.GetAttribute("value") ?? ""));
            var target = new Uri(_address, form.GetAttribute("action") ?? "");
            var content = new FormUrlEncodedContent(fields);
            if (string.Equals(form.GetAttribute("method"), "post", StringComparison.OrdinalIgnoreCase))
                Load(() => Http.PostAsync(target, content));
            else
                Load(async () => await Http.GetAsync(new UriBuilder(target) { Query = await content.ReadAsStringAsync() }.Uri));
        }

        /// <summary>A script string literal's text.</summary>
        private static string Unescape(string literal)
        {
            var text = new StringBuilder();
            for (var i = 0; i < literal.Length; i++)
            {
                var c = literal[i];
                if (c != '\\' || i + 1 == literal.Length)
                {
                    text.Append(c);
                    continue;
                }
                c = literal[++i];
                switch (c)
                {
                    case 'n': text.Append('\n'); break;
                    case 'r': text.Append('\r'); break;
                    case 't': text.Append('\t'); break;
                    case 'u':
                        text.Append((char)Convert.ToInt32(literal.Substring(i + 1, 4), 16));
                        i += 4;
                        break;
                    case 'x':
                        text.Append((char)Convert.ToInt32(literal.Substring(i + 1, 2), 16));
                        i += 2;
                        break;
                    default: text.Append(c); break;
                }
            }
            return text.ToString();
        }
    }
}
