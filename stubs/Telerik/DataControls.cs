// Stand-in for Telerik UI for Xamarin: Telerik.XamarinForms.DataControls (RadListView) and its .ListView types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Telerik.XamarinForms
{
    static class Snapshot
    {
        // The items of a source another thread may be changing.
        internal static List<object> Of(IEnumerable source)
        {
            for (int i = 0; ; i++)
                try { return source == null ? new List<object>() : source.Cast<object>().ToList(); }
                catch (InvalidOperationException) when (i < 5) { }
        }
    }

    static class Realize
    {
        // A view made from the template (a ListViewTemplateCell's View, or a view); without one, the item's text.
        internal static View View(DataTemplate template, object item)
        {
            var content = template?.CreateContent();
            return content as View ?? (content as ListViewTemplateCell)?.View ?? new Label { Text = item?.ToString() };
        }

        // A realised view given up: unbound from its item, so that it no longer follows it.
        internal static void Drop(View view, Element owner)
        {
            if (view.Parent == owner) view.Parent = null;
            view.BindingContext = null;
        }
    }
}

namespace Telerik.XamarinForms.DataControls
{
    // The view of one list item, with the item as BindingContext: a tap anywhere in it that no gesture of its own
    // takes is the item's tap.
    sealed class ListViewItemHost : ContentView, IScreenView
    {
        readonly Func<bool> _tap;
        internal ListViewItemHost(RadListView list, View view, object item, Func<bool> tap)
        {
            _tap = tap;
            BindingContext = item;
            Content = view;
            Parent = list;
        }
        bool IScreenView.ScreenTap() => _tap();
    }

    // Items are realised from ItemTemplate with the item as BindingContext when the screen reads them, again after
    // any change of the source, collection or template. In Manual load-on-demand mode a last row from
    // LoadOnDemandItemTemplate raises LoadOnDemand when tapped.
    public class RadListView : View, IScreenView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(RadListView), null,
            propertyChanged: (b, o, n) => ((RadListView)b).OnItemsSourceChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(RadListView), null, propertyChanged: Stale);
        public static readonly BindableProperty IsPullToRefreshEnabledProperty = BindableProperty.Create("IsPullToRefreshEnabled", typeof(bool), typeof(RadListView), false);
        public static readonly BindableProperty IsPullToRefreshActiveProperty = BindableProperty.Create("IsPullToRefreshActive", typeof(bool), typeof(RadListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty IsLoadOnDemandEnabledProperty = BindableProperty.Create("IsLoadOnDemandEnabled", typeof(bool), typeof(RadListView), false, propertyChanged: Stale);
        public static readonly BindableProperty LoadOnDemandModeProperty = BindableProperty.Create("LoadOnDemandMode", typeof(LoadOnDemandMode), typeof(RadListView), LoadOnDemandMode.Automatic, propertyChanged: Stale);
        public static readonly BindableProperty LoadOnDemandItemTemplateProperty = BindableProperty.Create("LoadOnDemandItemTemplate", typeof(DataTemplate), typeof(RadListView), null, propertyChanged: Stale);
        /// <summary>
        /// ItemStyle, SelectedItemStyle and LayoutDefinition are only stored in this stub, so items
        /// get no colors, borders or spacing from them; Telerik styles the items and lays them out
        /// with these.
        /// </summary>
        public static readonly BindableProperty ItemStyleProperty = BindableProperty.Create("ItemStyle", typeof(ListViewItemStyle), typeof(RadListView), null);
        public static readonly BindableProperty SelectedItemStyleProperty = BindableProperty.Create("SelectedItemStyle", typeof(ListViewItemStyle), typeof(RadListView), null);
        public static readonly BindableProperty LayoutDefinitionProperty = BindableProperty.Create("LayoutDefinition", typeof(ListViewLayoutBase), typeof(RadListView), null);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public bool IsPullToRefreshEnabled { get => (bool)GetValue(IsPullToRefreshEnabledProperty); set => SetValue(IsPullToRefreshEnabledProperty, value); }
        public bool IsPullToRefreshActive { get => (bool)GetValue(IsPullToRefreshActiveProperty); set => SetValue(IsPullToRefreshActiveProperty, value); }
        public bool IsLoadOnDemandEnabled { get => (bool)GetValue(IsLoadOnDemandEnabledProperty); set => SetValue(IsLoadOnDemandEnabledProperty, value); }
        public LoadOnDemandMode LoadOnDemandMode { get => (LoadOnDemandMode)GetValue(LoadOnDemandModeProperty); set => SetValue(LoadOnDemandModeProperty, value); }
        public DataTemplate LoadOnDemandItemTemplate { get => (DataTemplate)GetValue(LoadOnDemandItemTemplateProperty); set => SetValue(LoadOnDemandItemTemplateProperty, value); }
        public ListViewItemStyle ItemStyle { get => (ListViewItemStyle)GetValue(ItemStyleProperty); set => SetValue(ItemStyleProperty, value); }
        public ListViewItemStyle SelectedItemStyle { get => (ListViewItemStyle)GetValue(SelectedItemStyleProperty); set => SetValue(SelectedItemStyleProperty, value); }
        public ListViewLayoutBase LayoutDefinition { get => (ListViewLayoutBase)GetValue(LayoutDefinitionProperty); set => SetValue(LayoutDefinitionProperty, value); }

        public event EventHandler<ItemTapEventArgs> ItemTapped;
        public event EventHandler<PullToRefreshRequestedEventArgs> RefreshRequested;
        public event EventHandler<EventArgs> LoadOnDemand;

        List<View> _views;
        volatile bool _stale = true;

        static void Stale(BindableObject b, object o, object n) => ((RadListView)b)._stale = true;

        void OnItemsSourceChanged(INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
        {
            if (oldSource != null) oldSource.CollectionChanged -= OnCollectionChanged;
            if (newSource != null) newSource.CollectionChanged += OnCollectionChanged;
            _stale = true;
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => _stale = true;

        /// <summary>
        /// Only Manual mode gets a tappable last row. In Automatic mode Telerik loads more by
        /// itself as the list scrolls near its end, which here happens only on a ScreenMore
        /// request.
        /// </summary>
        bool HasLoadMoreRow => IsLoadOnDemandEnabled && LoadOnDemandMode == LoadOnDemandMode.Manual && LoadOnDemandItemTemplate != null;

        IList<View> IScreenView.ScreenItems
        {
            get
            {
                if (!_stale && _views != null) return _views;
                _stale = false;
                foreach (var v in _views ?? new List<View>()) Realize.Drop(v, this);
                _views = Snapshot.Of(ItemsSource).Select(i => (View)new ListViewItemHost(this, Realize.View(ItemTemplate, i), i, () => Tapped(i))).ToList();
                if (HasLoadMoreRow)
                    _views.Add(new ListViewItemHost(this, Realize.View(LoadOnDemandItemTemplate, null), BindingContext, ((IScreenView)this).ScreenMore));
                return _views;
            }
        }

        bool IScreenView.ScreenTapItem(int n)
        {
            var views = ((IScreenView)this).ScreenItems;
            if (n < 1 || n > views.Count) return false;
            return ((IScreenView)views[n - 1]).ScreenTap();
        }

        bool Tapped(object item)
        {
            // A tap only raises ItemTapped in this stub and keeps no selection; Telerik's list by
            // default also selects the tapped item.
            ItemTapped?.Invoke(this, new ItemTapEventArgs(item));
            return true;
        }

        bool IScreenView.ScreenRefresh()
        {
            if (!IsPullToRefreshEnabled) return false;
            IsPullToRefreshActive = true;
            RefreshRequested?.Invoke(this, new PullToRefreshRequestedEventArgs());
            return true;
        }

        bool IScreenView.ScreenMore()
        {
            if (!IsLoadOnDemandEnabled) return false;
            LoadOnDemand?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}

namespace Telerik.XamarinForms.DataControls.ListView
{
    public class ItemTapEventArgs : EventArgs
    {
        public ItemTapEventArgs(object item) { Item = item; }
        public object Item { get; }
    }

    public class PullToRefreshRequestedEventArgs : EventArgs { }

    public enum LoadOnDemandMode { Automatic, Manual }

    [ContentProperty("View")]
    public class ListViewTemplateCell
    {
        public View View { get; set; }
    }

    public enum Location { None, Left, Top, Right, Bottom, All }

    public class ListViewItemStyle
    {
        public Color BackgroundColor { get; set; }
        public Color BorderColor { get; set; }
        public double BorderWidth { get; set; }
        public Location BorderLocation { get; set; }
    }

    public abstract class ListViewLayoutBase { }

    public class ListViewLinearLayout : ListViewLayoutBase
    {
        public double VerticalItemSpacing { get; set; }
    }
}
