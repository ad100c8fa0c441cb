/*
 * Builds the Telerik list view cell templates for the help desk listing page: a centered,
 * translated "load more" cell and a tab-style cell shared by the date-range and categorized item
 * templates. Each template returns a ListViewTemplateCell wrapping a StackLayout, and the tab
 * cell's look follows the bound item's IsContentVisible, DisplayName and Opacity properties.
 */
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelteNo.HelpDesk
{
    public partial class HelpDeskListingPage : ContentPage
    {
        private DataTemplate CreateLoadMoreTemplate()
        {
            // The factory lambda runs for each cell the list creates, so every cell gets its own
            // label and layout instead of sharing one view.
            return new DataTemplate(() =>
            {
                var loadMoreLabel = new Label
                {
                    Text = (string)new TranslateExtension { Text = "LoadMore" }.ProvideValue(null),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 18
                };

                var layout = new StackLayout
                {
                    Margin = new Thickness(0, 10, 0, 10),
                    BackgroundColor = Color.Transparent
                };
                layout.Children.Add(loadMoreLabel);

                return new ListViewTemplateCell { View = layout };
            });
        }

        private DataTemplate CreateDateRangeItemTemplate()
        {
            // Both item templates use this same factory, so any change to CreateTabCell changes
            // both lists.
            return new DataTemplate(CreateTabCell);
        }

        private DataTemplate CreateCategorizedItemTemplate()
        {
            return new DataTemplate(CreateTabCell);
        }

        private static object CreateTabCell()
        {
            // A half-unit-wide vertical line whose visibility follows the item's IsContentVisible.
            var separator = new ContentView
            {
                BackgroundColor = Color.FromHex("#A6A6A6"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 0.5,
                HorizontalOptions = LayoutOptions.Start
            };
            separator.SetBinding(VisualElement.IsVisibleProperty, "IsContentVisible");

            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.FromRgb(1, 101, 202),
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center
            };
            nameLabel.SetBinding(Label.TextProperty, "DisplayName");

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center
            };
            // Binding opacity on the outer layout dims the separator and name together.
            layout.SetBinding(VisualElement.OpacityProperty, "Opacity");
            // Added first so the separator sits left of the name in the horizontal layout.
            layout.Children.Add(separator);
            layout.Children.Add(nameLabel);

            return new ListViewTemplateCell { View = layout };
        }
    }
}
