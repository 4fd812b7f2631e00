// Stand-in for the user's eyes and hand on an Android screen: what the top screen shows, and taps,
// typing, selections, menus, the drawer, Back and dialog buttons, as the device's commands ask.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace AndroidStub
{
    public static class Ui
    {
        private static View focused;

        /// <summary>Starts the [Activity(MainLauncher = true)] activity.</summary>
        public static void Launch()
        {
            var type = Host.AppAssembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Host.Post(() => Activity.Launch(type, new Intent(Intent.ActionMain)));
        }

        /// <summary>Starts an app activity by class name with extras (whole numbers as int extras).</summary>
        public static string Start(string name, IEnumerable<string> extras)
        {
            var type = Host.AppAssembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Activity).IsAssignableFrom(t));
            if (type == null)
                return "ERROR: no activity " + name;
            var intent = new Intent(Application.Context, type);
            foreach (var pair in extras)
            {
                var eq = pair.IndexOf('=');
                var key = eq < 0 ? pair : pair.Substring(0, eq);
                var value = eq < 0 ? "" : pair.Substring(eq + 1);
                if (int.TryParse(value, out int number))
                    intent.PutExtra(key, number);
                else
                    intent.PutExtra(key, value);
            }
            Application.Context.StartActivity(intent);
            return "";
        }

        public static string Broadcast(string action)
        {
            Application.Context.SendBroadcast(new Intent(action));
            return "";
        }

        public static string Screen()
        {
            return Host.Invoke(() =>
            {
                if (Host.AtHome)
                    return "HOME";
                var top = Host.Top;
                if (top == null)
                    return "(no activity)";
                var sb = new StringBuilder("activity " + top.GetType().Name + Environment.NewLine);
                if (top.Content != null)
                    Write(sb, top.Content, 1, null);
                foreach (var d in Dialogs(top))
                {
                    sb.AppendLine("dialog " + d.Describe());
                    if (d.ContentView != null)
                        Write(sb, d.ContentView, 1, null);
                }
                var picker = DatePickers.Describe();
                if (picker != null)
                    sb.AppendLine("dialog " + picker);
                return sb.ToString().TrimEnd();
            });
        }

        private static void Write(StringBuilder sb, View v, int depth, string label)
        {
            if (v.Visibility != ViewStates.Visible)
                return;
            var name = Res.Name(v.Id);
            var text = v.Describe();
            if (label != null || name != null || text.Length > 0)
            {
                sb.Append(' ', depth * 2).Append(label != null ? label + (name != null ? " " + name : "") : name ?? "-");
                sb.Append(' ').Append(v.GetType().Name);
                if (text.Length > 0)
                    sb.Append(' ').Append(text);
                sb.AppendLine();
                depth++;
            }
            if (v is Toolbar toolbar && toolbar.Owner != null && toolbar.Owner.HasMenu)
                WriteMenu(sb, toolbar.Owner.OptionsMenu, depth);
            int row = 0;
            foreach (var child in v.Shown.ToList())
                Write(sb, child, depth, v is AbsListView || v is RecyclerView ? "#" + row++ : null);
            if (v is NavigationView nav)
                WriteMenu(sb, nav.Menu, depth);
        }

        private static void WriteMenu(StringBuilder sb, Menu menu, int depth)
        {
            foreach (var item in menu.Items)
                sb.Append(' ', depth * 2).AppendLine((Res.Name(item.ItemId) ?? "-") + " MenuItem \"" + item.Title + "\"");
        }

        private static List<Dialog> Dialogs(Activity top)
        {
            lock (Dialog.Open)
                return Dialog.Open.Where(d => d.Owner == top || !(d.Owner is Activity)).ToList();
        }

        /// <summary>The visible view with this id name the user can reach (the open dialog's first).</summary>
        private static View Find(string name)
        {
            var top = Host.Top;
            if (top == null || Host.AtHome)
                throw new InvalidOperationException("no activity on screen");
            if (DatePickers.Describe() != null)
                throw new InvalidOperationException("a date picker is open");
            var dialog = Dialogs(top).LastOrDefault();
            var root = dialog != null ? dialog.ContentView : top.Content;
            if (dialog != null && root == null)
                throw new InvalidOperationException("a dialog is open");
            int id = Res.Id("@id/" + name);
            View found = null;
            root?.Walk(v =>
            {
                if (found == null && v.Id == id)
                    found = v;
            });
            return found ?? throw new InvalidOperationException("no visible view " + name);
        }

        private static string Act(Action action)
        {
            try
            {
                Host.Invoke(action);
                return "";
            }
            catch (Exception ex)
            {
                return "ERROR: " + (ex is InvalidOperationException ? ex.Message : ex.ToString());
            }
        }

        /// <summary>A tap: goes to the view, else to the nearest ancestor that takes it (a list row).</summary>
        public static string Click(string name)
        {
            return Act(() =>
            {
                var view = Find(name);
                // A disabled view gives an error here; on a device a tap on a disabled view just
                // does nothing.
                if (!view.Enabled)
                    throw new InvalidOperationException(name + " is disabled");
                for (var v = view; v != null; v = v.ParentGroup)
                {
                    if (v.ParentGroup is AbsListView list)
                    {
                        list.ScrollTo(list.Children.IndexOf(v));
                        list.RaiseItemClick(list.Children.IndexOf(v));
                        return;
                    }
                    if (v.PerformClick())
                        return;
                }
            });
        }

        public static string Type(string name, string text)
        {
            return Act(() =>
            {
                var view = Find(name) as TextView ?? throw new InvalidOperationException(name + " is not a text field");
                if (focused != view)
                {
                    focused?.SetFocus(false);
                    focused = view;
                    view.SetFocus(true);
                }
                // The whole text replaces the field's content in one assignment, where a keyboard
                // on a device changes it a key at a time.
                view.Text = text;
            });
        }

        public static string Check(string name)
        {
            return Act(() =>
            {
                var view = Find(name) as CompoundButton ?? throw new InvalidOperationException(name + " is not a check box");
                view.PerformClick();
            });
        }

        /// <summary>The user scrolls the list until row n shows, without tapping it.</summary>
        public static string Scroll(string name, int n)
        {
            return Act(() => (Find(name) as AbsListView ?? throw new InvalidOperationException(name + " is not a list")).ScrollTo(n));
        }

        /// <summary>Item n of a spinner, list, recycler, pager, tab bar or radio group.</summary>
        public static string Select(string name, int n)
        {
            return Act(() =>
            {
                var view = Find(name);
                if (n < 0 || (view is AdapterView items && n >= items.Count))
                    throw new InvalidOperationException(name + " has no item " + n);
                switch (view)
                {
                    case AbsSpinner spinner:
                        spinner.SetSelection(n);
                        break;
                    case AbsListView list:
                        list.ScrollTo(n);
                        list.RaiseItemClick(n);
                        break;
                    case RecyclerView recycler:
                        View clickable = null;
                        recycler.GetChildAt(n)?.Walk(v =>
                        {
                            if (clickable == null && v.HasClick)
                                clickable = v;
                        });
                        (clickable ?? throw new InvalidOperationException("no item " + n)).PerformClick();
                        break;
                    case ViewPager pager:
                        pager.SetCurrentItem(n, true);
                        break;
                    case TabLayout tabs:
                        tabs.Pager?.SetCurrentItem(n, true);
                        break;
                    case RadioGroup group:
                        group.Children.OfType<CompoundButton>().ElementAt(n).PerformClick();
                        break;
                    default:
                        throw new InvalidOperationException(name + " has no items");
                }
            });
        }

        /// <summary>A tap on a toolbar (options menu) item: its click listener first, else OnOptionsItemSelected.</summary>
        public static string Menu(string name)
        {
            return Act(() =>
            {
                var top = Host.Top ?? throw new InvalidOperationException("no activity on screen");
                var item = (MenuItem)top.OptionsMenu.FindItem(Res.Id("@id/" + name));
                if (item == null)
                    throw new InvalidOperationException("no menu item " + name);
                // Nothing here checks that the item is visible or enabled, though on a device a
                // hidden or disabled item can't be tapped.
                if (item.Listener == null || !item.Listener.OnMenuItemClick(item))
                    top.OnOptionsItemSelected(item);
            });
        }

        public static string Nav(string name)
        {
            return Act(() =>
            {
                NavigationView nav = null;
                Host.Top?.Content?.Walk(v => (v as DrawerLayout)?.OpenDrawer(GravityCompat.Start));
                Host.Top?.Content?.Walk(v => nav = nav ?? v as NavigationView);
                var item = nav?.Menu.FindItem(Res.Id("@id/" + name)) ?? throw new InvalidOperationException("no drawer item " + name);
                nav.Select(item);
            });
        }

        public static string Home()
        {
            return Act(() =>
            {
                var top = Host.Top ?? throw new InvalidOperationException("no activity on screen");
                top.OnOptionsItemSelected(new MenuItem { ItemId = Android.Resource.Id.Home });
            });
        }

        public static string Back()
        {
            return Act(() =>
            {
                var top = Host.Top;
                if (top == null || Host.AtHome)
                    return;
                if (DatePickers.Describe() != null)
                {
                    DatePickers.Open = null;
                    return;
                }
                var dialog = Dialogs(top).LastOrDefault();
                if (dialog != null)
                {
                    dialog.OnBackPressed();
                    return;
                }
                DrawerLayout drawer = null;
                top.Content?.Walk(v => drawer = drawer ?? (v as DrawerLayout));
                if (drawer != null && drawer.Open)
                {
                    drawer.CloseDrawers();
                    return;
                }
                top.OnBackPressed();
            });
        }

        /// <summary>positive, negative or the Nth button of the open dialog.</summary>
        public static string DialogButton(string which)
        {
            return Act(() =>
            {
                var top = Host.Top ?? throw new InvalidOperationException("no activity on screen");
                if (DatePickers.Describe() != null)
                {
                    if (which == "negative" || which == "1")
                        DatePickers.Open = null;
                    else
                        DatePickers.SetDate(DatePickers.Open.Date.Year, DatePickers.Open.Date.Month, DatePickers.Open.Date.Day);
                    return;
                }
                var dialog = Dialogs(top).LastOrDefault() ?? throw new InvalidOperationException("no dialog open");
                var buttons = dialog.Buttons;
                var button = int.TryParse(which, out int n) ? buttons.ElementAtOrDefault(n) : buttons.FirstOrDefault(b => b.Role == which);
                (button.Press ?? throw new InvalidOperationException("no dialog button " + which))();
            });
        }
    }
}
