/*
 * Builds, in code, the templates used by lookup lists on the help desk detail page. Two row
 * templates share one builder: an image beside a one-line name, differing only in row width and
 * how the name stretches. A third template shows a "Searching..." label next to a spinning busy
 * indicator. Row templates bind by property name, so each list item must expose Opacity, Image and
 * DisplayName.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Primitives;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Newtonsoft.Json;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;

namespace MelteNo.HelpDesk
{
    public partial class HelpDeskDetailPage : ContentPage
    {
        public HelpDeskDetailPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateSeverityItemTemplate()
        {
            // Severity rows sit at the start edge and the name keeps its natural width.
            return CreateImageItemTemplate(LayoutOptions.Start, false);
        }

        private DataTemplate CreateOccurrenceItemTemplate()
        {
            // Occurrence rows fill the available width and the name absorbs the leftover space.
            return CreateImageItemTemplate(LayoutOptions.FillAndExpand, true);
        }

        private static DataTemplate CreateImageItemTemplate(LayoutOptions rowHorizontalOptions, bool expandName)
        {
            // The factory runs for each realized cell, so every row gets its own fresh views.
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout
                {
                    Spacing = 5d,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = rowHorizontalOptions,
                    Margin = new Thickness(5d, 0d, 0d, 0d)
                };
                // String-path bindings resolve against the cell's item; a missing property is not
                // an error and simply leaves the default value.
                itemLayout.SetBinding(VisualElement.OpacityProperty, "Opacity");

                var itemImage = new Image();
                itemImage.SetBinding(Image.SourceProperty, "Image");
                itemLayout.Children.Add(itemImage);

                var nameLabel = new Label
                {
                    FontSize = 14d,
                    LineBreakMode = LineBreakMode.NoWrap,
                    MaxLines = 1,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                if (expandName)
                {
                    nameLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                }
                nameLabel.SetBinding(Label.TextProperty, "DisplayName");
                itemLayout.Children.Add(nameLabel);

                return new ListViewTemplateCell { View = itemLayout };
            });
        }

        private DataTemplate CreateSearchingTemplate()
        {
            return new DataTemplate(() =>
            {
                var searchingLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0d, 20d, 0d, 20d)
                };

                object iconSize;
                // Page resources win; the application dictionary is only consulted when the page
                // lacks the key.
                if (!Resources.TryGetValue("defaulticonsize", out iconSize))
                {
                    Application.Current.Resources.TryGetValue("defaulticonsize", out iconSize);
                }

                var searchingLabel = new Label
                {
                    Text = "Searching... ",
                    FontSize = (double)iconSize,
                    TextColor = Color.FromHex("#8E8E93")
                };
                searchingLayout.Children.Add(searchingLabel);

                var busyIndicator = new RadBusyIndicator
                {
                    StyleId = "busyIndicator",
                    HeightRequest = 24d,
                    WidthRequest = 24d,
                    IsBusy = true,
                    VerticalOptions = LayoutOptions.Start,
                    AnimationContentColor = Color.Accent,
                    AnimationType = AnimationType.Animation5
                };
                searchingLayout.Children.Add(busyIndicator);

                // The template's root is the bare layout, not a ListViewTemplateCell like the row
                // templates.
                return searchingLayout;
            });
        }
    }
}
