/*
 * Builds, entirely in code, the Telerik ListView template cell that shows one response item: a
 * white rounded frame on a colored strip, holding a three-column grid. The left column shows
 * status icons, date and sender type, the middle column shows short and detailed descriptions, and
 * the right column holds reply and detail icons. Every data value comes from bindings against the
 * cell's binding context, and the two color properties pass through a converter fetched by
 * FindTemplateResource. Each call returns a new cell with its own views, tap recognizer and canvas
 * subscription, while the converter and image style are shared resource objects.
 */
using SkiaSharp.Views.Forms;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelteNo.HelpDesk
{
    public partial class HelpDeskDetailPage : ContentPage
    {
        /// <summary>
        /// Returns the cell typed as object; the value is a ListViewTemplateCell whose View is the
        /// root layout. Resources are resolved before any view is built, so a missing key fails
        /// before any construction work is done.
        /// </summary>
        private object CreateResponseCell()
        {
            // Both lookups go through FindTemplateResource, so a page-level entry overrides an
            // application-level entry with the same key.
            var stringToColorConverter = (IValueConverter)FindTemplateResource("StringToColorConverter");
            var notClickableImage = (Style)FindTemplateResource("NotClickableImage");
            // Computed once per cell and reused by all four description labels.
            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            var darkTextColor = Color.FromHex("#333433");
            var captionColor = Color.FromHex("#616161");
            var valueColor = Color.FromHex("#1D529B");

            var cell = new ListViewTemplateCell();

            var rootLayout = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.FromHex("#68B4FF"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Clipping together with zero padding keeps the grid's bound background inside the
            // 7-unit rounded corners. The 2-unit margin leaves a band of the root layout's color
            // visible around the frame.
            var frame = new Frame
            {
                IsClippedToBounds = true,
                CornerRadius = 7,
                Margin = new Thickness(2),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                Padding = new Thickness(0),
                HasShadow = true
            };

            var mainGrid = new Grid { VerticalOptions = LayoutOptions.Start };
            // The bound value is a string, and the converter turns it into the Color this property
            // needs. The same converter instance also serves the left column and the separator.
            mainGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ResponseMainAreaColor", converter: stringToColorConverter));
            // With a single star row the factor 5 has no effect, and the row takes the whole grid
            // height.
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
            // The three column factors add to 10, so the columns split 25.5%, 68.5% and 6% of the
            // width left after column spacing. For 400 units of available width that gives 102,
            // 274 and 24.
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.55, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6.85, GridUnitType.Star) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });

            // Left column: status, date and sender type
            var subArea = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(subArea, 0);
            Grid.SetColumn(subArea, 0);
            subArea.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ResponseSubAreaColor", converter: stringToColorConverter));

            var statusLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(5, 5, 0, 0)
            };
            var readReplyImage = new Image();
            readReplyImage.SetBinding(Image.SourceProperty, new Binding("ResponseReadReplyImage"));
            readReplyImage.Style = notClickableImage;
            statusLayout.Children.Add(readReplyImage);
            var attachmentImage = new Image { Source = "ic_attach_d.png" };
            // When IsAttachmentAvailable is false the icon is hidden, and the horizontal stack
            // lays out only the read/reply image.
            attachmentImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAttachmentAvailable"));
            attachmentImage.Style = notClickableImage;
            statusLayout.Children.Add(attachmentImage);
            subArea.Children.Add(statusLayout);

            var dateLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
                Margin = new Thickness(5, 0, 0, 0)
            };
            var dateImage = new Image
            {
                Source = "ic_created_date.png",
                VerticalOptions = LayoutOptions.Start,
                Style = notClickableImage
            };
            dateLayout.Children.Add(dateImage);
            var dateLabel = new Label
            {
                FontSize = 11,
                VerticalOptions = LayoutOptions.Center,
                TextColor = darkTextColor,
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.NoWrap,
                MaxLines = 1
            };
            // NoWrap with a single line keeps the date on one row in the narrow left column.
            dateLabel.SetBinding(Label.TextProperty, new Binding("ResponseDateTimeString"));
            dateLayout.Children.Add(dateLabel);
            subArea.Children.Add(dateLayout);

            var userTypeLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Aspect.Fill stretches the sender-type image to the bounds it is given, ignoring its
            // own aspect ratio.
            var userTypeImage = new Image
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.Fill,
                Style = notClickableImage
            };
            userTypeImage.SetBinding(Image.SourceProperty, new Binding("UserTypeImage"));
            userTypeLayout.Children.Add(userTypeImage);
            var userTypeLabel = new Label
            {
                FontSize = 12,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = darkTextColor,
                MaxLines = 2,
                VerticalTextAlignment = TextAlignment.Start
            };
            userTypeLabel.SetBinding(Label.TextProperty, new Binding("UserTypeName"));
            userTypeLayout.Children.Add(userTypeLabel);
            subArea.Children.Add(userTypeLayout);
            mainGrid.Children.Add(subArea);

            // Thin separator drawn by the page
            var canvasView = new SKCanvasView { StyleId = "canvasView" };
            // The handler belongs to the page, so every cell's canvas calls the same method, with
            // the canvas as sender. Each built cell adds its own subscription.
            canvasView.PaintSurface += OnCanvasViewPaintSurface;
            Grid.SetRow(canvasView, 0);
            Grid.SetColumn(canvasView, 0);
            canvasView.VerticalOptions = LayoutOptions.FillAndExpand;
            // The canvas shares column 0 with the sub area. End alignment with a 2-unit width pins
            // it to that column's right edge, overlapping the sub area rather than taking a column
            // of its own.
            canvasView.HorizontalOptions = LayoutOptions.End;
            canvasView.WidthRequest = 2;
            // Bound to the same property as the sub area, so its background matches that column
            // and only what the handler paints stands out.
            canvasView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ResponseSubAreaColor", converter: stringToColorConverter));
            mainGrid.Children.Add(canvasView);

            // Middle column: descriptions
            var descriptionGrid = new Grid { RowSpacing = 0 };
            Grid.SetRow(descriptionGrid, 0);
            Grid.SetColumn(descriptionGrid, 1);
            // Equal star factors give the short and detailed description rows half the height
            // each.
            descriptionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2.5, GridUnitType.Star) });
            descriptionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2.5, GridUnitType.Star) });

            var shortLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(shortLayout, 0);
            // Translate runs once, when the cell is built, so the caption is fixed text and not a
            // binding.
            var shortCaption = new Label
            {
                Text = Translate("ShortDescription"),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = smallFontSize,
                TextColor = captionColor,
                MaxLines = 1,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.NoWrap
            };
            shortLayout.Children.Add(shortCaption);
            // MaxLines 2 with tail truncation cuts longer descriptions after the second line.
            var shortValue = new Label
            {
                FontSize = smallFontSize,
                VerticalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.None,
                TextColor = valueColor,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            shortValue.SetBinding(Label.TextProperty, new Binding("ShortDescription"));
            shortLayout.Children.Add(shortValue);
            descriptionGrid.Children.Add(shortLayout);

            var detailLayout = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(detailLayout, 1);
            var detailCaption = new Label
            {
                Text = Translate("DetailedDescription"),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = smallFontSize,
                TextColor = captionColor,
                MaxLines = 1,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.NoWrap
            };
            detailLayout.Children.Add(detailCaption);
            var detailValue = new Label
            {
                FontSize = smallFontSize,
                VerticalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.None,
                TextColor = valueColor,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            detailValue.SetBinding(Label.TextProperty, new Binding("DetailDescription"));
            detailLayout.Children.Add(detailValue);
            descriptionGrid.Children.Add(detailLayout);
            mainGrid.Children.Add(descriptionGrid);

            // Right column: actions
            var replyImage = new Image
            {
                Source = "ic_reply.png",
                StyleId = "ListResponseReply_Tapped",
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 5, 5, 0)
            };
            Grid.SetRow(replyImage, 0);
            Grid.SetColumn(replyImage, 2);
            // Each cell gets its own recognizer, and the handler receives the tapped image as
            // sender.
            var replyTap = new TapGestureRecognizer();
            replyTap.Tapped += ListResponseReply_Tapped;
            replyImage.GestureRecognizers.Add(replyTap);
            mainGrid.Children.Add(replyImage);

            var moreDetailImage = new Image
            {
                Source = "ic_moredetail.png",
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 0, 5, 5)
            };
            // Both images share column 2 of the single row. StartAndExpand keeps the reply icon at
            // the top and EndAndExpand pushes this icon to the bottom.
            Grid.SetRow(moreDetailImage, 0);
            Grid.SetColumn(moreDetailImage, 2);
            mainGrid.Children.Add(moreDetailImage);

            // Nesting runs grid inside frame inside root layout, and the root layout becomes the
            // cell's view.
            frame.Content = mainGrid;
            rootLayout.Children.Add(frame);
            cell.View = rootLayout;
            return cell;
        }

        /// <summary>
        /// Looks up the key in the page's own resources first, then falls back to the application's
        /// dictionary. The fallback uses the indexer, so a key found in neither place throws
        /// KeyNotFoundException instead of returning null.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // Calls the TranslateExtension markup extension directly in code with no service
            // provider and casts its result to string. A null result passes through as null, but
            // any non-string value would make the cast throw.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
