// Stand-in for the phone's screen (part of stubs/Device): walks the visible page and prints it as text, and
// finds what a user names in a tap or a type. Lists (CollectionView, ListView) are drawn here from their
// items and templates, as a platform renderer would; the views made for the items are kept while shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace StandInDevice
{
    public class Screen
    {
        /// <summary>One thing on screen that a user can see, tap or type into.</summary>
        public class Item
        {
            public Element Element;
            public string Name;
            public string Text;
            public object ListItem;
            public ItemsView List;
            public ListView ListView;
            public TapGestureRecognizer Tap;
            public int? Choice;
        }

        private readonly Dictionary<(object list, object item), View> _itemViews = new Dictionary<(object, object), View>();
        private readonly Dictionary<Element, string> _names = new Dictionary<Element, string>();
        private readonly HashSet<Picker> _pickers = new HashSet<Picker>();
        private int _touchable;

        public List<Item> Items { get; } = new List<Item>();

        /// <summary>The picker whose list is open (the app focused it), until an item is tapped or back is pressed.</summary>
        public Picker OpenPicker { get; set; }

        /// <summary>Walks the page and the popup above it; returns the text a user sees.</summary>
        public string Draw(Page page, Page popup)
        {
            Items.Clear();
            _names.Clear();
            var text = new StringBuilder();
            _touchable = 0;
            foreach (var shown in new[] { page, popup }.Where(p => p != null))
            {
                // A popup covers the page: only the popup's items can be touched.
                if (shown == popup)
                    _touchable = Items.Count;
                text.AppendLine($"--- {shown.GetType().Name}{(string.IsNullOrEmpty(shown.Title) ? "" : ": " + shown.Title)} ---");
                Walk(shown, text, "");
            }
            // The Shell's tab bar, the current tab in brackets; a tab is tapped by its title.
            if (popup == null && Application.Current?.MainPage is Shell shell && shell.Navigation.ModalStack.Count == 0
                && shell.CurrentItem != null && page != null && Shell.GetTabBarIsVisible(page))
            {
                var tabs = shell.CurrentItem.Items.ToList();
                text.AppendLine("=== " + string.Join(" | ", tabs.Select(t => t == shell.CurrentItem.CurrentItem ? $"[{t.Title}]" : t.Title)) + " ===");
                foreach (var tab in tabs)
                    Items.Add(new Item { Element = tab, Text = tab.Title });
            }
            return text.ToString();
        }

        private void Name(Element element)
        {
            foreach (var field in element.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(element) is Element named && !_names.ContainsKey(named))
                    _names[named] = field.Name;
        }

        private void Walk(Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is Page || element is ContentView)
                Name(element);
            _names.TryGetValue(element, out var name);
            string line = null;
            switch (element)
            {
                case Label label:
                    line = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    break;
                case Button button:
                    line = $"( {button.Text} )" + (button.IsEnabled ? "" : " disabled");
                    break;
                case Entry entry:
                    var shownText = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text;
                    line = $"[{name ?? entry.Placeholder ?? "entry"}: {shownText}]";
                    break;
                case Editor editor:
                    line = $"[{name ?? editor.Placeholder ?? "editor"}: {editor.Text}]";
                    break;
                case Xamarin.Forms.CheckBox check:
                    line = check.IsChecked ? "[x]" : "[ ]";
                    break;
                case Switch toggle:
                    line = toggle.IsToggled ? "[on]" : "[off]";
                    break;
                case Picker picker:
                    // Focusing a picker opens its list, as the platform's renderer does.
                    if (_pickers.Add(picker))
                        picker.FocusChangeRequested += (_, focus) =>
                        {
                            OpenPicker = focus.Focus ? picker : null;
                            focus.Result = true;
                        };
                    line = $"[{name ?? picker.Title ?? "picker"}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : null)}] of {string.Join(", ", picker.Items)}";
                    break;
                case DatePicker date:
                    line = $"[{name ?? "date"}: {date.Date:yyyy-MM-dd}]";
                    break;
                case Evvoto.Mobile.Core.XamarinForms.Controls.JudoWebView judoWeb:
                    line = $"[web page: {WebPage.Of(judoWeb).Title ?? "loading..."}]";
                    break;
                case WebView web:
                    line = $"[web page: {(web.Source as UrlWebViewSource)?.Url}]";
                    break;
                case ActivityIndicator spinner:
                    line = spinner.IsRunning ? "(loading...)" : null;
                    break;
                case SkiaSharp.Views.Forms.SKCanvasView canvas:
                    line = Drawing.Read(canvas);
                    break;
            }
            if (!string.IsNullOrWhiteSpace(line))
            {
                text.AppendLine(indent + line.Replace("\n", "\n" + indent));
                Items.Add(new Item { Element = element, Name = name, Text = line });
            }
            else if (name != null)
                Items.Add(new Item { Element = element, Name = name, Text = "" });
            if (element == OpenPicker)
                for (var i = 0; i < OpenPicker.Items.Count; i++)
                {
                    text.AppendLine($"{indent}  - {OpenPicker.Items[i]}");
                    Items.Add(new Item { Element = element, Text = OpenPicker.Items[i], Choice = i });
                }
            // A tappable span (a link in a text) is tapped by its text or its tap's name.
            if (element is Label linked && linked.FormattedText != null)
                foreach (var span in linked.FormattedText.Spans)
                    foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                        Items.Add(new Item { Element = linked, Name = _names.TryGetValue(tap, out var spanTap) ? spanTap : null, Text = span.Text, Tap = tap });
            // A named tap (its x:Name, else its StyleId) on a view that shows no text of its own (an icon, an arrow)
            // is shown by its name; an unnamed one on an image, by the image's name.
            if (element is View tappable)
                foreach (var tap in tappable.GestureRecognizers.OfType<TapGestureRecognizer>())
                    if (_names.TryGetValue(tap, out var tapName) || !string.IsNullOrEmpty(tapName = tap.StyleId) || (tapName = ImageName(tappable)) != null)
                    {
                        if (string.IsNullOrWhiteSpace(line) && !Descendants(tappable).OfType<Label>().Any(l => !string.IsNullOrWhiteSpace(l.Text)))
                            text.AppendLine($"{indent}[{tapName}]");
                        Items.Add(new Item { Element = tappable, Name = tapName, Text = "" });
                    }

            if (element is ItemsView list)
                WalkItemsView(list, text, indent);
            else if (element is ListView listView)
                WalkList(listView, listView.ItemsSource, listView.ItemTemplate, text, indent);
            else if (element is Evvoto.Mobile.Core.XamarinForms.Controls.JudoWebView shownWeb)
            {
                if (WebPage.Of(shownWeb).Content is View page)
                    Walk(page, text, indent);
            }
            else
                foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                    Walk(child, text, indent);
        }

        /// <summary>The file name of the image a view shows when it shows no text; else null.</summary>
        private static string ImageName(View view)
        {
            var all = new[] { view }.Concat(Descendants(view)).ToList();
            if (all.Any(e => e is InputView || e is Label label && !string.IsNullOrWhiteSpace(label.Text)))
                return null;
            var file = all.OfType<Image>().Select(i => i.Source).OfType<FileImageSource>().FirstOrDefault()?.File;
            return string.IsNullOrEmpty(file) ? null : System.IO.Path.GetFileNameWithoutExtension(file);
        }

        private static IEnumerable<Element> Descendants(Element element)
            => ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        /// <summary>The view made from the template for an item (or a group's header), kept while shown.</summary>
        private View ItemView(Element list, object key, object item, DataTemplate template)
        {
            if (!_itemViews.TryGetValue((key, item), out var view))
            {
                var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : template;
                var content = chosen?.CreateContent();
                view = content is ViewCell cell ? cell.View : content as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Parent = list;
                _itemViews[(key, item)] = view;
            }
            return view;
        }

        /// <summary>
        /// A CollectionView as its renderer draws it: the header, the items (in groups, each under its group
        /// header and above its group footer, when IsGrouped), then the footer.
        /// </summary>
        private void WalkItemsView(ItemsView list, StringBuilder text, string indent)
        {
            var structured = list as StructuredItemsView;
            WalkPart(list, structured?.Header, structured?.HeaderTemplate, "header", text, indent);
            if (list is GroupableItemsView groupable && groupable.IsGrouped && list.ItemsSource != null && list.ItemsSource.Cast<object>().Any())
            {
                foreach (var group in list.ItemsSource)
                {
                    WalkPart(list, group, groupable.GroupHeaderTemplate, "group header", text, indent);
                    WalkList(list, group as IEnumerable, list.ItemTemplate, text, indent, false);
                    WalkPart(list, group, groupable.GroupFooterTemplate, "group footer", text, indent);
                }
            }
            else
                WalkList(list, list.ItemsSource, list.ItemTemplate, text, indent);
            WalkPart(list, structured?.Footer, structured?.FooterTemplate, "footer", text, indent);
        }

        /// <summary>A header or footer: a view as it is, or the content its template makes for it.</summary>
        private void WalkPart(ItemsView list, object part, DataTemplate template, string kind, StringBuilder text, string indent)
        {
            if (part == null)
                return;
            var view = part as View;
            if (view == null && template != null && !_itemViews.TryGetValue((list, (part, kind)), out view))
            {
                var chosen = template is DataTemplateSelector selector ? selector.SelectTemplate(part, list) : template;
                var content = chosen.CreateContent();
                view = content is ViewCell cell ? cell.View : content as View;
                if (view == null)
                    return;
                view.BindingContext = part;
                _itemViews[(list, (part, kind))] = view;
            }
            if (view == null)
                return;
            if (view.Parent == null)
                view.Parent = list;
            Walk(view, text, indent);
        }

        private void WalkList(Element list, IEnumerable source, DataTemplate template, StringBuilder text, string indent, bool showEmpty = true)
        {
            if (source == null)
                return;
            var empty = true;
            var position = 0;
            foreach (var item in source)
            {
                empty = false;
                // A carousel shows one item: the one at its position.
                if (list is CarouselView carousel && position++ != carousel.Position)
                    continue;
                WalkItem(list, item, template, text, indent);
            }
            if (!showEmpty)
                return;
            if (empty && list is ItemsView items && items.EmptyView is View emptyView)
            {
                // The platform makes the empty view a child of the list, in the list's binding context.
                if (emptyView.Parent == null)
                    emptyView.Parent = list;
                Walk(emptyView, text, indent);
            }
            else if (empty && list is ItemsView withText && withText.EmptyView is string emptyText)
                text.AppendLine(indent + emptyText);
        }

        private void WalkItem(Element list, object item, DataTemplate template, StringBuilder text, string indent)
        {
            var view = ItemView(list, list, item, template);
            var start = Items.Count;
            var itemText = new StringBuilder();
            Walk(view, itemText, indent + "  ");
            var firstLine = itemText.ToString().TrimStart(' ');
            text.Append(indent + "- " + firstLine);
            Items.Add(new Item { Element = view, Text = firstLine.Trim(), ListItem = item, List = list as ItemsView, ListView = list as ListView });
            for (var i = start; i < Items.Count - 1; i++)
            {
                Items[i].ListItem = item;
                Items[i].List = list as ItemsView;
                Items[i].ListView = list as ListView;
            }
        }

        /// <summary>What a user means by a name or a text: the x:Name first, then the text shown.</summary>
        public Item Find(string target)
        {
            var items = Items.Skip(_touchable).ToList();
            return items.FirstOrDefault(i => string.Equals(i.Name, target, StringComparison.OrdinalIgnoreCase))
                   ?? items.FirstOrDefault(i => string.Equals(Clean(i.Text), target, StringComparison.OrdinalIgnoreCase))
                   ?? items.FirstOrDefault(i => Clean(i.Text).StartsWith(target, StringComparison.OrdinalIgnoreCase))
                   ?? items.FirstOrDefault(i => Clean(i.Text).IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static string Clean(string text) => (text ?? "").Trim('(', ')', '[', ']', ' ');

        /// <summary>Forgets the views made for list items that are no longer shown.</summary>
        public void Forget(Func<View, bool> gone)
        {
            foreach (var key in _itemViews.Where(p => gone(p.Value)).Select(p => p.Key).ToList())
            {
                _itemViews[key].Parent = null;
                _itemViews.Remove(key);
            }
        }
    }
}
