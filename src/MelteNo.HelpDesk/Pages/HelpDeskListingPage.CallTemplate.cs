/*
 * Builds the item template for a Telerik list of help desk calls. Each item becomes a white
 * rounded card on a blue strip, laid out in three columns. The left column holds severity,
 * occurrence, attachment, date and status indicators. The middle column holds the ID, the two
 * descriptions and an optional bottom row of user names, and the right column holds two icons.
 * Card height, the height of the bottom row and the visibility of some parts come from bindings,
 * so every item must expose the bound property names used here. A thin Skia canvas is painted by
 * OnCanvasViewPaintSurface, and taps on the reply icon go to SRReply_tapped.
 */
using Plugin.LatestVersion;
using System;
using System.Net.Http;
using MelteNo.HelpDesk.CustomControls;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MelteNo.HelpDesk
{
    public partial class HelpDeskListingPage : ContentPage
    {
        /// <summary>
        /// Returns a template whose lambda runs for every cell the list creates. Each row therefore
        /// gets its own control tree and its own event subscriptions, and shares only the page's
        /// handler methods.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // The root's blue background shows through the frame's 2-unit margin, which draws
                // a blue gap around each card.
                StackLayout root = new StackLayout() { BackgroundColor = Color.FromHex("#68b4ff"), Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                Frame frame = new Frame() { IsClippedToBounds = true, CornerRadius = 7, Margin = new Thickness(2), BackgroundColor = Color.White, VerticalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(0d), HasShadow = true };
                Grid grid = new Grid() { VerticalOptions = LayoutOptions.FillAndExpand, RowSpacing = 0 };
                // The grid has a single row whose height is bound to CallsRowHeight, so each item
                // decides its own card height. Every child below is placed in row 0.
                RowDefinition callsRow = new RowDefinition();
                callsRow.SetBinding(RowDefinition.HeightProperty, "CallsRowHeight");
                grid.RowDefinitions.Add(callsRow);
                // The star widths 2.5, 6.8 and 0.7 add up to 10, so the columns get 25%, 68% and
                // 7% of the width. On a 400-unit card that is 100, 272 and 28 units.
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2.5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(6.8, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.7, GridUnitType.Star) });
                StackLayout stackLeft = new StackLayout() { BackgroundColor = Color.FromHex("#e4f2ff"), VerticalOptions = LayoutOptions.FillAndExpand };
                StackLayout stackLayout = new StackLayout() { Orientation = StackOrientation.Horizontal, Margin = new Thickness(5, 5, 0, 0) };
                // The style is read from application resources when each cell is built, so the
                // NotClickableImage key must exist before the list first renders.
                Image severityImage = new Image() { Style = (Style)Application.Current.Resources["NotClickableImage"] };
                severityImage.SetBinding(Image.SourceProperty, "SeverityImage");
                stackLayout.Children.Add(severityImage);
                Image occuranceImage = new Image() { Style = (Style)Application.Current.Resources["NotClickableImage"] };
                occuranceImage.SetBinding(Image.SourceProperty, "OccuranceImage");
                stackLayout.Children.Add(occuranceImage);
                // Only the attachment icon's visibility is bound. Its image stays fixed and
                // appears only when IsAttachmentAvailable is true.
                Image attachmentImage = new Image() { Source = "ic_attach_d.png", Style = (Style)Application.Current.Resources["NotClickableImage"] };
                attachmentImage.SetBinding(VisualElement.IsVisibleProperty, "IsAttachmentAvailable");
                stackLayout.Children.Add(attachmentImage);
                stackLeft.Children.Add(stackLayout);
                // Each date row pairs a fixed icon with a label. The created row binds
                // SRCreatedDate and the modified row binds SRResponseDate.
                StackLayout stackCreatedDate = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 2, Margin = new Thickness(5, 0, 0, 0) };
                stackCreatedDate.Children.Add(new Image() { Source = "ic_created_date.png", VerticalOptions = LayoutOptions.Start, Style = (Style)Application.Current.Resources["NotClickableImage"] });
                Label createdDateLabel = new Label() { FontSize = 11, VerticalOptions = LayoutOptions.Center, TextColor = Color.FromHex("#333433") };
                createdDateLabel.SetBinding(Label.TextProperty, "SRCreatedDate");
                stackCreatedDate.Children.Add(createdDateLabel);
                stackLeft.Children.Add(stackCreatedDate);
                StackLayout stackModifiedDate = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 2, Margin = new Thickness(5, 0, 0, 0) };
                stackModifiedDate.Children.Add(new Image() { Source = "ic_modify_date.png", VerticalOptions = LayoutOptions.Start, Style = (Style)Application.Current.Resources["NotClickableImage"] });
                Label modifiedDateLabel = new Label() { FontSize = 11, VerticalOptions = LayoutOptions.Center, TextColor = Color.FromHex("#333433") };
                modifiedDateLabel.SetBinding(Label.TextProperty, "SRResponseDate");
                stackModifiedDate.Children.Add(modifiedDateLabel);
                stackLeft.Children.Add(stackModifiedDate);
                // The status image and text go in a stack centered horizontally.
                StackLayout stackRight = new StackLayout() { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.Center, Spacing = 0 };
                Image statusImage = new Image() { VerticalOptions = LayoutOptions.Start };
                statusImage.SetBinding(Image.SourceProperty, "StatusImage");
                stackRight.Children.Add(statusImage);
                Label statusLabel = new Label() { FontSize = 12, VerticalOptions = LayoutOptions.Start, TextColor = Color.FromHex("#333433"), MaxLines = 2, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Start };
                statusLabel.SetBinding(Label.TextProperty, "DisplayStatus");
                stackRight.Children.Add(statusLabel);
                // stackRight is added inside stackLeft, not into its own grid column, so the
                // status appears below the two dates in the left column.
                stackLeft.Children.Add(stackRight);
                grid.Children.Add(stackLeft, 0, 0);


                // The canvas shares grid cell (0,0) with the left panel. End alignment and a width
                // of 2 turn it into a thin strip along that panel's right edge. It is added after
                // the panel, so it draws on top. The StyleId gives the paint handler a name to
                // identify it by.
                SKCanvasView canvasView = new SKCanvasView() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.End, StyleId = "canvasView", WidthRequest = 2 };
                canvasView.PaintSurface += OnCanvasViewPaintSurface;
                grid.Children.Add(canvasView, 0, 0);

                // The middle panel's first three rows split the star height 1 : 2.4 : 2.1. If the
                // bound fourth row has an absolute height, those shares are about 18%, 44% and 38%
                // of the space left over. If the fourth row is also a star height, it joins the
                // ratio.
                Grid gridRight = new Grid() { RowSpacing = 0, BackgroundColor = Color.White };
                gridRight.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                gridRight.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2.4, GridUnitType.Star) });
                gridRight.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2.1, GridUnitType.Star) });
                RowDefinition adminRow = new RowDefinition();
                adminRow.SetBinding(RowDefinition.HeightProperty, "AdminAppGidLength");
                gridRight.RowDefinitions.Add(adminRow);
                // Row 0 shows the bound HelpdeskID in bold, larger text.
                Label helpdeskIdLabel = new Label() { FontSize = 16, TextColor = Color.FromHex("#1d529b"), BackgroundColor = Color.Transparent, VerticalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };
                helpdeskIdLabel.SetBinding(Label.TextProperty, "HelpdeskID");
                gridRight.Children.Add(helpdeskIdLabel, 0, 0);
                StackLayout stackRightRow2 = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand };
                // The caption text comes from calling TranslateExtension.ProvideValue with a null
                // service provider. That call runs once as each cell is built. It is not a
                // binding.
                stackRightRow2.Children.Add(new Label() { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), Text = (string)new TranslateExtension { Text = "ShortDescription" }.ProvideValue(null), TextColor = Color.FromHex("#616161"), HorizontalOptions = LayoutOptions.StartAndExpand, MaxLines = 1, LineBreakMode = LineBreakMode.NoWrap });
                // The short description may wrap to two lines and is truncated at the tail after
                // that. The detailed description below it is limited to one line.
                Label shortDescriptionLabel = new Label() { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), FontAttributes = FontAttributes.None, TextColor = Color.FromHex("#1d529b"), MaxLines = 2, LineBreakMode = LineBreakMode.TailTruncation };
                shortDescriptionLabel.SetBinding(Label.TextProperty, "ShortDescription");
                stackRightRow2.Children.Add(shortDescriptionLabel);
                gridRight.Children.Add(stackRightRow2, 0, 1);
                StackLayout stackRightRow3 = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 5, 0, 0) };
                stackRightRow3.Children.Add(new Label() { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), Text = (string)new TranslateExtension { Text = "DetailedDescription" }.ProvideValue(null), TextColor = Color.FromHex("#616161"), HorizontalOptions = LayoutOptions.StartAndExpand, MaxLines = 1, LineBreakMode = LineBreakMode.NoWrap });
                Label mobileDescriptionLabel = new Label() { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), FontAttributes = FontAttributes.None, TextColor = Color.FromHex("#1d529b"), MaxLines = 1, LineBreakMode = LineBreakMode.TailTruncation };
                mobileDescriptionLabel.SetBinding(Label.TextProperty, "MobileDescription");
                stackRightRow3.Children.Add(mobileDescriptionLabel);
                gridRight.Children.Add(stackRightRow3, 0, 2);
                // The bottom row's visibility is bound to IsAdminApp, and its height is bound
                // separately to AdminAppGidLength on the row definition. If the row is hidden but
                // its height is not zero, an empty band remains, so the two values must agree.
                Grid rightBottom = new Grid() { ColumnSpacing = 0 };
                rightBottom.SetBinding(VisualElement.IsVisibleProperty, "IsAdminApp");
                rightBottom.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                rightBottom.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                rightBottom.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                // The two halves of the bottom row have equal star widths. Each pairs an icon with
                // a word-wrapped label of up to two lines: the requesting user on the left and the
                // last responder on the right.
                StackLayout rbStackLeft = new StackLayout() { Spacing = 3, Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                rbStackLeft.Children.Add(new Image() { Source = "ic_created_user.png" });
                Label requestUserLabel = new Label() { FontSize = 13, FontAttributes = FontAttributes.None, TextColor = Color.FromHex("#1d529b"), MaxLines = 2, LineBreakMode = LineBreakMode.WordWrap, VerticalTextAlignment = TextAlignment.Center };
                requestUserLabel.SetBinding(Label.TextProperty, "RequestUserString");
                rbStackLeft.Children.Add(requestUserLabel);
                rightBottom.Children.Add(rbStackLeft, 0, 0);
                StackLayout rbStackRight = new StackLayout() { Spacing = 3, Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                rbStackRight.Children.Add(new Image() { Source = "ic_created_updation.png" });
                Label lastResponseByLabel = new Label() { FontSize = 13, FontAttributes = FontAttributes.None, TextColor = Color.FromHex("#1d529b"), MaxLines = 2, LineBreakMode = LineBreakMode.WordWrap, VerticalTextAlignment = TextAlignment.Center };
                lastResponseByLabel.SetBinding(Label.TextProperty, "LastResponseByString");
                rbStackRight.Children.Add(lastResponseByLabel);
                rightBottom.Children.Add(rbStackRight, 1, 0);
                gridRight.Children.Add(rightBottom, 0, 3);
                // The whole middle panel occupies column 1 of the single outer row.
                grid.Children.Add(gridRight, 1, 0);

                // The reply icon and the detail icon share column 2. StartAndExpand pins the reply
                // icon to the top-right corner, and EndAndExpand pins the detail icon to the
                // bottom-right. Their margins keep both icons 5 units from the card edges.
                Image SendReplyIcon = new Image() { Source = "ic_reply.png", StyleId = "SRReply_tapped", VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.EndAndExpand, Margin = new Thickness(0, 5, 5, 0) };

                // A new recognizer is made for each cell. The tapped image is the sender, and it
                // inherits the row item as its BindingContext, so SRReply_tapped can tell which
                // call was tapped.
                TapGestureRecognizer replyTap = new TapGestureRecognizer();
                replyTap.Tapped += SRReply_tapped;
                SendReplyIcon.GestureRecognizers.Add(replyTap);
                grid.Children.Add(SendReplyIcon, 2, 0);

                // No gesture recognizer is attached to the detail icon here. It is added only as a
                // visual element.
                Image ViewdetailIcon = new Image() { Source = "ic_moredetail.png", VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.EndAndExpand, Margin = new Thickness(0, 0, 5, 5) };
                grid.Children.Add(ViewdetailIcon, 2, 0);

                // The frame clips to its bounds, so the grid's colored left panel follows the
                // card's rounded corners of radius 7.
                frame.Content = grid;

                root.Children.Add(frame);

                // The root is wrapped in Telerik's ListViewTemplateCell, which the RadListView
                // data template expects as the cell type.
                return new ListViewTemplateCell { View = root };
            });
        }

    }
}
