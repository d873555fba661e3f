// Stand-in for ExtendedWebBrowser2 (a WebBrowser over Internet Explorer's engine raising StartNavigate/StartNewWindow/DragFile).
// Mono's WebBrowser loads nothing, so this control loads pages itself (file: and http:), keeps Url, DocumentText and the
// back/forward history, and shows each page plainly: its text, with links and onclick="gL(id,'act')" items as clickable links.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ExtendedWebBrowser2
{
    public class BrowserExtendedNavigatingEventArgs : CancelEventArgs
    {
        public BrowserExtendedNavigatingEventArgs(Uri url) { Url = url; }
        public Uri Url { get; private set; }
    }

    public class DragFileEventArgs : EventArgs
    {
        public DragFileEventArgs(string[] files) { Files = files; }
        public string[] Files { get; private set; }
    }

    public class ExtendedWebBrowser : WebBrowser
    {
        /// <summary> One element of the shown page: a link (or onclick item) or the page's body. </summary>
        internal class El
        {
            public string Tag;
            public Dictionary<string, string> Attr = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public StringBuilder Text = new StringBuilder();
            public string Get(string name) { string v; return Attr.TryGetValue(name, out v) ? v : string.Empty; }
        }
        private class Page { public Uri Url; public string Html; }

        private static readonly Uri Blank = new Uri("about:blank");
        private static readonly Regex reToken = new Regex(@"<!--.*?-->|<[!?][^>]*>|<(script|style|head|title)\b.*?</\1\s*>|<(/?)([a-zA-Z][\w:-]*)((?:[^>""']|""[^""]*""|'[^']*')*)>|[^<]+|<", RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex reAttr = new Regex(@"([\w:-]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?", RegexOptions.Compiled);
        private static readonly Regex reOnclick = new Regex(@"\bonclick\s*=", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex reHref = new Regex(@"\bhref\s*=", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex reGL = new Regex(@"\bgL\s*\(\s*(-?\d+)\s*,\s*'(\w*)'", RegexOptions.Compiled);
        private static readonly Regex reBlock = new Regex(@"^(div|p|br|li|ul|ol|tr|table|h[1-6]|hr|dt|dd|center|form|body)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private const BindingFlags Inst = BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly FieldInfo monoUrl = typeof(WebBrowser).GetField("url", Inst);

        private readonly List<Page> history = new List<Page>();
        private int index = -1;
        private Uri url;
        private string html = string.Empty;
        private WebClient loading;
        private readonly PageView view;
        internal El active, body = new El { Tag = "BODY" };

        public event EventHandler<BrowserExtendedNavigatingEventArgs> StartNavigate;
        public event EventHandler<BrowserExtendedNavigatingEventArgs> StartNewWindow;
        public event EventHandler<DragFileEventArgs> DragFile;

        public ExtendedWebBrowser()
        {
            view = new PageView { Dock = DockStyle.Fill, AllowDrop = true };
            view.MouseDown += (s, e) =>
            {
                active = view.At(e.Location);   // a right click then opens ContextMenuStrip on this element
                Match m = active == null || e.Button != MouseButtons.Right ? Match.Empty : reGL.Match(active.Get("oncontextmenu"));
                if (m.Success) GoGL(m);         // the element's oncontextmenu="gL(id,'act')"
            };
            view.MouseClick += (s, e) => { El el = view.At(e.Location); if (el != null && e.Button == MouseButtons.Left) Follow(el); };
            view.DragEnter += (s, e) => e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            view.DragDrop += (s, e) =>
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null && DragFile != null) DragFile(this, new DragFileEventArgs(files));
            };
            Controls.Add(view);
            HookMonoDocument();
        }

        /// <summary> Under Mono, WebBrowser.Document reads a private field: give it a document whose ActiveElement is the clicked link. </summary>
        private void HookMonoDocument()
        {
            FieldInfo doc = typeof(WebBrowser).GetField("document", Inst), host = typeof(WebBrowserBase).GetField("webHost", Inst);
            FieldInfo idoc = typeof(HtmlDocument).GetField("document", Inst);
            if (doc == null || host == null || idoc == null || doc.FieldType != typeof(HtmlDocument)) return;
            ConstructorInfo ctor = typeof(HtmlDocument).GetConstructor(Inst, null, new[] { typeof(WebBrowser), host.FieldType, idoc.FieldType }, null);
            if (ctor != null)
                doc.SetValue(this, ctor.Invoke(new object[] { this, host.GetValue(this), new Dom(idoc.FieldType, this, null).GetTransparentProxy() }));
        }

        public new Uri Url
        {
            get { return url; }
            set { Navigate(value ?? Blank); }
        }

        /// <summary> The HTML of the shown page; setting it shows that HTML as about:blank. </summary>
        public new string DocumentText
        {
            get { return html; }
            // Setting the text renders it synchronously as about:blank; WebBrowser loads
            // DocumentText asynchronously instead.
            set { Go(Blank, -1, value ?? string.Empty); }
        }

        /// <summary> Mono's Control calls Refresh() when the control is shown or enabled (a modal dialog closes): only redraw,
        /// since Mono's WebBrowser.Refresh would drop the document that Document.ActiveElement reads. </summary>
        public override void Refresh()
        {
            // Only repaints; WebBrowser.Refresh reloads the current document.
            Invalidate(true);
            Update();
        }

        public new bool CanGoBack { get { return index > 0; } }
        public new bool CanGoForward { get { return index < history.Count - 1; } }

        public new bool GoBack()
        {
            return CanGoBack && Go(history[index - 1].Url, index - 1, history[index - 1].Html);
        }

        public new bool GoForward()
        {
            return CanGoForward && Go(history[index + 1].Url, index + 1, history[index + 1].Html);
        }

        public new void Navigate(Uri url) { Go(url, -1, null); }
        public new void Navigate(string urlString) { Go(ToUri(urlString), -1, null); }
        public new void Navigate(string urlString, bool newWindow)
        {
            Uri u = ToUri(urlString);
            // With newWindow true the page loads in this same control once StartNewWindow is not
            // cancelled; WebBrowser.Navigate with newWindow true opens a separate browser window.
            if (!newWindow || Raise(StartNewWindow, u)) Go(u, -1, null);
        }

        private static Uri ToUri(string s)
        {
            Uri u;
            if (string.IsNullOrEmpty(s)) return Blank;
            return Uri.TryCreate(s, UriKind.Absolute, out u) ? u : new Uri(Path.GetFullPath(s));
        }

        private bool Raise(EventHandler<BrowserExtendedNavigatingEventArgs> h, Uri u)
        {
            BrowserExtendedNavigatingEventArgs e = new BrowserExtendedNavigatingEventArgs(u);
            if (h != null) h(this, e);
            return !e.Cancel;
        }

        /// <summary> Raises StartNavigate, then loads u (hist = history index to go to, -1 = a new entry); text = HTML of about:blank. </summary>
        private bool Go(Uri u, int hist, string text)
        {
            // Only StartNavigate is raised; this stub never raises WebBrowser's Navigating,
            // Navigated or DocumentCompleted.
            if (!Raise(StartNavigate, u)) return false;
            if (loading != null) loading.CancelAsync();
            loading = null;
            if (u.Scheme == "about") Show(u, hist, text ?? string.Empty);
            else if (u.IsFile)
            {
                string s;
                try
                {
                    using (StreamReader r = new StreamReader(u.LocalPath, Encoding.UTF8, true)) s = r.ReadToEnd();
                }
                catch (Exception ex) { s = ErrorPage(u, ex); }
                Show(u, hist, s);
            }
            else
            {
                // Pages are decoded as UTF-8 whatever charset the server or page declares, unlike
                // WebBrowser, which follows the declared encoding.
                WebClient wc = new WebClient { Encoding = Encoding.UTF8 };
                loading = wc;
                wc.DownloadStringCompleted += (s, e) =>
                {
                    wc.Dispose();
                    if (loading != wc) return;
                    loading = null;
                    Show(u, hist, e.Error == null ? e.Result : ErrorPage(u, e.Error));
                };
                wc.DownloadStringAsync(u);
            }
            return true;
        }

        private static string ErrorPage(Uri u, Exception ex)
        {
            return "<html><body><h3>无法显示该网页</h3><p>" + WebUtility.HtmlEncode(u.ToString()) + "</p><p>" + WebUtility.HtmlEncode(ex.Message) + "</p></body></html>";
        }

        private void Show(Uri u, int hist, string text)
        {
            bool back = CanGoBack, forward = CanGoForward;
            bool isBlank = u.Scheme == "about";
            if (hist >= 0) index = hist;
            else if (!(isBlank && url != null && url.Scheme == "about"))    // repeated messages replace each other
            {
                history.RemoveRange(index + 1, history.Count - index - 1);
                history.Add(new Page());
                index = history.Count - 1;
            }
            history[index].Url = u;
            history[index].Html = isBlank ? text : null;
            url = u;
            html = text;
            if (monoUrl != null && monoUrl.FieldType == typeof(string)) monoUrl.SetValue(this, u.AbsoluteUri);
            Render(text);
            if (back != CanGoBack) OnCanGoBackChanged(EventArgs.Empty);
            if (forward != CanGoForward) OnCanGoForwardChanged(EventArgs.Empty);
        }

        /// <summary> Turns the page into text runs and links (a null text = a line break: block elements start a new line). </summary>
        private void Render(string page)
        {
            // Shows only text and links: scripts, styles, head and title are dropped, images
            // appear as their alt text in brackets and no CSS layout applies, unlike WebBrowser's
            // full rendering.
            active = null;
            body = new El { Tag = "BODY" };
            List<KeyValuePair<string, El>> items = new List<KeyValuePair<string, El>>();
            StringBuilder run = new StringBuilder();
            El link = null;
            string linkTag = null;
            int depth = 0;
            foreach (Match m in reToken.Matches(page))
            {
                string tag = m.Groups[3].Value.ToLowerInvariant();
                if (m.Groups[1].Success || m.Value.StartsWith("<!") || m.Value.StartsWith("<?")) continue;
                if (!m.Groups[3].Success)
                {
                    string t = Regex.Replace(WebUtility.HtmlDecode(m.Value), @"\s+", " ");
                    (link != null ? link.Text : run).Append(t);
                    body.Text.Append(t);
                    continue;
                }
                bool close = m.Groups[2].Value == "/", block = reBlock.IsMatch(tag);
                if (link != null)
                {
                    if (tag == linkTag) depth += close ? -1 : (m.Groups[4].Value.TrimEnd().EndsWith("/") ? 0 : 1);
                    if (depth > 0 && (close || !(reOnclick.IsMatch(m.Groups[4].Value) || tag == "a" && reHref.IsMatch(m.Groups[4].Value)))) continue;
                    Add(items, link.Text, link);    // the link ends here, or a link inside it (上次观看's gL in the top bar) takes over
                    link = null;
                    if (close) { if (block) items.Add(new KeyValuePair<string, El>(null, null)); continue; }
                }
                if (block) { Add(items, run, null); items.Add(new KeyValuePair<string, El>(null, null)); }
                if (close) continue;
                El el = new El { Tag = tag.ToUpperInvariant() };
                foreach (Match a in reAttr.Matches(m.Groups[4].Value))
                    el.Attr[a.Groups[1].Value] = WebUtility.HtmlDecode(a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Success ? a.Groups[3].Value : a.Groups[4].Value);
                if (tag == "img" && el.Get("alt").Length > 0) run.Append("[" + el.Get("alt") + "]");
                if (el.Attr.ContainsKey("onclick") || (tag == "a" && el.Attr.ContainsKey("href")))
                {
                    Add(items, run, null);
                    link = el;
                    linkTag = tag;
                    depth = 1;
                }
            }
            if (link != null) Add(items, link.Text, link);
            Add(items, run, null);
            view.Show(items);
        }

        private static void Add(List<KeyValuePair<string, El>> items, StringBuilder text, El link)
        {
            string t = text.ToString().Trim();
            if (link == null) text.Length = 0;
            else if (t.Length == 0) t = link.Get("title").Length > 0 ? link.Get("title") : link.Get("href");
            if (t.Length > 0) items.Add(new KeyValuePair<string, El>(t, link));
        }

        /// <summary> A click on a link: the page's gL(id, act) (and a right click's oncontextmenu gL) goes to ?i=id&amp;a=act of this page, history.back()/forward() move in the history,
        /// an href goes there (a target other than _self asks StartNewWindow first). </summary>
        private void Follow(El el)
        {
            active = el;
            string onclick = el.Get("onclick"), href = el.Get("href"), target = el.Get("target");
            // No script runs: onclick code is matched only for gL(id,'act'), history.back() and
            // history.forward(); any other handler is ignored (an href is followed instead), where
            // WebBrowser would run it.
            Match m = reGL.Match(onclick);
            Uri u;
            if (m.Success) GoGL(m);
            else if (onclick.Contains("history.back()")) GoBack();
            else if (onclick.Contains("history.forward()")) GoForward();
            else if (href.Length > 0 && !href.StartsWith("#") && !href.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)
                && Uri.TryCreate(url, href, out u) && (target.Length == 0 || target == "_self" || Raise(StartNewWindow, u)))
                Go(u, -1, null);
        }

        private void GoGL(Match gL) { Go(new Uri(url, "?i=" + gL.Groups[1].Value + "&a=" + gL.Groups[2].Value), -1, null); }

        /// <summary> One scrollable window that draws the runs line by line (links blue, underlined) and finds the link under the mouse. </summary>
        private class PageView : Panel
        {
            private class Piece { public string Text; public El Link; public Rectangle Box; }
            private const TextFormatFlags Flags = TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix;
            private List<KeyValuePair<string, El>> items = new List<KeyValuePair<string, El>>();
            private readonly List<Piece> pieces = new List<Piece>();
            private Font linkFont;

            public PageView()
            {
                AutoScroll = true;
                DoubleBuffered = true;
                BackColor = Color.White;
                SetStyle(ControlStyles.Selectable, true);   // focus for the mouse wheel
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                Focus();
                base.OnMouseDown(e);
            }

            public void Show(List<KeyValuePair<string, El>> runs)
            {
                items = runs;
                AutoScrollPosition = Point.Empty;
                Relayout();
            }

            private int Measure(string s) { return TextRenderer.MeasureText(s, Font, Size.Empty, Flags).Width; }

            private void Relayout()
            {
                pieces.Clear();
                int pad = 8, w = Math.Max(80, ClientSize.Width - 2 * pad - SystemInformation.VerticalScrollBarWidth), h = Font.Height + 6, x = 0, y = pad;
                foreach (KeyValuePair<string, El> it in items)
                {
                    if (it.Key == null) { if (x > 0) { x = 0; y += h; } continue; }
                    string rest = it.Key;
                    while (rest.Length > 0)
                    {
                        int n = rest.Length, lo = 0;
                        if (Measure(rest) > w - x)
                        {
                            for (int hi = rest.Length; lo < hi; ) { int mid = (lo + hi + 1) / 2; if (Measure(rest.Substring(0, mid)) <= w - x) lo = mid; else hi = mid - 1; }
                            int sp = lo > 0 ? rest.LastIndexOf(' ', lo - 1) : -1;
                            n = sp > 0 ? sp + 1 : lo;
                            if (n == 0 && x > 0) { x = 0; y += h; continue; }
                            n = Math.Max(n, 1);
                        }
                        string part = rest.Substring(0, n);
                        int pw = Measure(part);
                        pieces.Add(new Piece { Text = part, Link = it.Value, Box = new Rectangle(pad + x, y, pw, h) });
                        x += pw + 8;
                        rest = rest.Substring(n);
                        if (rest.Length > 0) { x = 0; y += h; }
                    }
                }
                AutoScrollMinSize = new Size(0, y + h + pad);
                Invalidate();
            }

            protected override void OnResize(EventArgs e)
            {
                base.OnResize(e);
                Relayout();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                if (linkFont == null) linkFont = new Font(Font, FontStyle.Underline);
                foreach (Piece p in pieces)
                {
                    Rectangle r = p.Box;
                    r.Offset(AutoScrollPosition);
                    if (r.IntersectsWith(e.ClipRectangle))
                        TextRenderer.DrawText(e.Graphics, p.Text, p.Link == null ? Font : linkFont, r, p.Link == null ? ForeColor : Color.Blue, Flags);
                }
            }

            public El At(Point pt)
            {
                pt.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
                foreach (Piece p in pieces) if (p.Link != null && p.Box.Contains(pt)) return p.Link;
                return null;
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                Cursor = At(e.Location) != null ? Cursors.Hand : Cursors.Default;
            }
        }

        /// <summary> Mono's DOM interfaces (IDocument, IElement) answered from the shown page: Active, Url, TagName, GetAttribute, InnerText. </summary>
        private class Dom : RealProxy
        {
            private readonly ExtendedWebBrowser owner;
            private readonly El el;

            public Dom(Type type, ExtendedWebBrowser owner, El el) : base(type)
            {
                this.owner = owner;
                this.el = el;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage m = (IMethodCallMessage)msg;
                object r;
                switch (m.MethodName)
                {
                    case "get_Active":
                        r = new Dom(((MethodInfo)m.MethodBase).ReturnType, owner, owner.active ?? owner.body).GetTransparentProxy(); break;
                    case "get_Url": r = owner.url == null ? null : owner.url.AbsoluteUri; break;
                    case "get_TagName": r = el.Tag; break;
                    case "GetAttribute": r = el.Get((string)m.Args[0]); break;
                    case "get_InnerText": r = el.Text.ToString().Trim(); break;
                    case "GetHashCode": r = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(el ?? (object)owner); break;
                    case "Equals": r = ReferenceEquals(GetTransparentProxy(), m.Args[0]); break;
                    // Any other DOM member throws NotSupportedException, so WebBrowser.Document
                    // offers only the members above here.
                    default: return new ReturnMessage(new NotSupportedException(m.MethodName + " is not available in this browser stand-in."), m);
                }
                return new ReturnMessage(r, null, 0, m.LogicalCallContext, m);
            }
        }
    }
}
