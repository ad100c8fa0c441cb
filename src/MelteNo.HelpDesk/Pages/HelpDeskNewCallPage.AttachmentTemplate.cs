/*
 * Builds the row template for the attachment list in a Telerik list view. Each row is a shadowed
 * card holding a three-column grid: file icon, file name, and action icons. The controls bind to
 * the item properties FileImage, FileName, Isuploading and IsLocalAttachment. Taps on the delete
 * and download icons go to this page's DeleteAttachment_Tapped and DownloadAttachment_Tapped
 * handlers.
 */
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace MelteNo.HelpDesk
{
    public partial class HelpDeskNewCallPage : ContentPage
    {
        /// <summary>
        /// Returns a template rather than a view, so the list builds a fresh set of controls for
        /// each cell it creates.
        /// </summary>
        private DataTemplate CreateAttachmentItemTemplate()
        {
            // The factory runs once per created cell, so controls and tap recognizers must be made
            // inside it and never shared between rows.
            return new DataTemplate(() =>
            {
                var card = new Frame
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    HasShadow = true,
                    BackgroundColor = Color.FromRgb(247, 251, 254),
                    Margin = new Thickness(3)
                };

                var row = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 10, 0, 10),
                    BackgroundColor = Color.FromRgb(248, 252, 255)
                };
                // The star widths 1, 6.8 and 2.2 sum to 10, so on a 300-unit-wide row the columns
                // get 30, 204 and 66 units.
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6.8, GridUnitType.Star) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2.2, GridUnitType.Star) });

                var fileImage = new Image
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Binding paths are plain strings resolved against the row's item, so a misspelled
                // or renamed property leaves the control empty with no error.
                fileImage.SetBinding(Image.SourceProperty, "FileImage");
                Grid.SetRow(fileImage, 0);
                Grid.SetColumn(fileImage, 0);
                row.Children.Add(fileImage);

                var fileName = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    MaxLines = 1,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // With MaxLines at 1 and tail truncation, a long name stays on one line and ends
                // in an ellipsis instead of growing the row.
                fileName.SetBinding(Label.TextProperty, "FileName");
                Grid.SetRow(fileName, 0);
                Grid.SetColumn(fileName, 1);
                row.Children.Add(fileName);

                var actions = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0, 0, 5, 0),
                    Spacing = 10
                };
                // The action stack gets its grid column here, but it is added to the grid only
                // after its icons are filled in.
                Grid.SetRow(actions, 0);
                Grid.SetColumn(actions, 2);

                var uploadImage = new Image
                {
                    Source = "ic_upload.png",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // The upload icon is visible only while the item's Isuploading value is true.
                uploadImage.SetBinding(VisualElement.IsVisibleProperty, "Isuploading");
                actions.Children.Add(uploadImage);

                var deleteImage = new Image
                {
                    Source = "ic_delete.png",
                    StyleId = "DeleteAttachment_Tapped",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The delete icon is visible only when IsLocalAttachment is true.
                deleteImage.SetBinding(VisualElement.IsVisibleProperty, "IsLocalAttachment");
                var deleteTap = new TapGestureRecognizer();
                // The handler receives deleteImage as its sender, and that image's BindingContext
                // is the row's item.
                deleteTap.Tapped += DeleteAttachment_Tapped;
                deleteImage.GestureRecognizers.Add(deleteTap);
                actions.Children.Add(deleteImage);

                // The download icon has no visibility binding, so it appears on every row.
                var downloadImage = new Image
                {
                    Source = "ic_download.png",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                var downloadTap = new TapGestureRecognizer();
                downloadTap.Tapped += DownloadAttachment_Tapped;
                downloadImage.GestureRecognizers.Add(downloadTap);
                actions.Children.Add(downloadImage);

                row.Children.Add(actions);
                card.Content = row;

                // The card is wrapped in a ListViewTemplateCell because the Telerik list view
                // expects its item templates to produce that cell type.
                return new ListViewTemplateCell { View = card };
            });
        }
    }
}
